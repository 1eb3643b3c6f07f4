namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// A page, a container of widgets; it has only its place and size.
    /// </summary>
    public class DPageData : SizableItemData
    {
        public DPageData()
        {
            InitDesignerName();
        }

        public DPageData(string name)
        {
            AssignDesignerName(name);
        }
    }
}
