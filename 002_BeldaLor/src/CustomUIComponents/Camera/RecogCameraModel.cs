/*
 * Holds one recognition result: a success flag, photo bytes and a message.
 */
namespace BeldaLor.CustomUIComponents.Camera
{
    public class RecogCameraModel
    {
        public bool RecognitionOk { get; set; }
        public byte[] RecognitionPhoto { get; set; }
        public string RecognitionMsg { get; set; }
    }
}
