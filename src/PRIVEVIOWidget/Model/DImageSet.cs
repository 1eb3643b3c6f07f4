namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// An image folder a widget can select; Path is the image resource root the folder lies in.
    /// </summary>
    public class DImageSet
    {
        public string ImageFolder { get; set; }

        public string Path { get; set; }
    }
}
