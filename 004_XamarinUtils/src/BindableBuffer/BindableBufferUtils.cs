using PelneRix.BufferRecord;
using Xamarin.Forms;

namespace XamarinUtils.BindableBuffer
{
    public static class BindableBufferUtils
    {
        /// <summary>
        /// Retorna um novo objeto de binding do buffer para ser usado no codigo xaml
        /// Path binding source
        /// </summary>
        public static Binding getNewXamlBinding(this PelneRix.BufferRecord.BindableBuffer pBuffer)
        {
            // The binding reads the buffer's bindingSource member, so XAML can bind to its data
            // through it.
            return new Binding() { Path = "bindingSource", Source = pBuffer};
        }
    }
}
