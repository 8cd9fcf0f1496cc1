// Stand-in for Syncfusion's SfImageEditor as the signature pages use it: it holds the colour palette and
// the shapes added with AddShape, and Save draws them (a circle outline in the first palette colour) on
// a white image of the given size (300x150 when empty), encodes it as JPEG with StbImageWriteSharp and
// raises ImageSaving with the stream.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using StbImageWriteSharp;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public enum ShapeType { Circle }

    public class ToolbarSettings
    {
        public bool IsVisible { get; set; } = true;
    }

    public class ImageSavingEventArgs : EventArgs
    {
        public ImageSavingEventArgs(Stream stream) => Stream = stream;
        public Stream Stream { get; }
    }

    public class SfImageEditor : ContentView
    {
        readonly List<Color> shapes = new List<Color>();
        readonly Label info = new Label();

        public SfImageEditor() => Content = info;

        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();
        public ObservableCollection<Color> ColorPalette { get; } = new ObservableCollection<Color>();
        public event EventHandler<ImageSavingEventArgs> ImageSaving;

        public void AddShape(ShapeType shapeType, object settings = null)
        {
            shapes.Add(ColorPalette.Count > 0 ? ColorPalette[0] : Color.Black);
            info.Text = $"Image editor, {shapes.Count} shape(s)";
        }

        public void Save(string format, Size size = default)
        {
            int width = size.Width > 0 ? (int)size.Width : 300, height = size.Height > 0 ? (int)size.Height : 150;
            var pixels = new byte[width * height * 3];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = 255;
            double radius = Math.Min(width, height) / 3.0;
            foreach (var color in shapes)
                for (int step = 0; step < 720; step++)
                {
                    int x = (int)(width / 2 + radius * Math.Cos(step * Math.PI / 360)), y = (int)(height / 2 + radius * Math.Sin(step * Math.PI / 360));
                    int at = (y * width + x) * 3;
                    pixels[at] = (byte)(color.R * 255); pixels[at + 1] = (byte)(color.G * 255); pixels[at + 2] = (byte)(color.B * 255);
                }
            var stream = new MemoryStream();
            new ImageWriter().WriteJpg(pixels, width, height, ColorComponents.RedGreenBlue, stream, 90);
            stream.Position = 0;
            ImageSaving?.Invoke(this, new ImageSavingEventArgs(stream));
        }
    }
}
