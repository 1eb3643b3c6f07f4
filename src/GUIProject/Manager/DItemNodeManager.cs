/*
 * Keeps a private root WidgetTreeNode, made fresh by the parameterless constructor or taken from
 * the caller; the remaining public methods take no arguments and return nothing.
 */
using SolriTor.PRIVEVIOWidget.Model;

namespace SolriTor.GUIProject.Manager
{
    public class DItemNodeManager
    {
        private WidgetTreeNode RootNode { get; set; }

        public DItemNodeManager()
        {
            RootNode = new WidgetTreeNode();
        }
        public DItemNodeManager(WidgetTreeNode rootNode)
        {
            RootNode = rootNode;
        }

        public void CreateRootNode()
        {
        }

        public void CreateDItem()
        {

        }

        public void RemoveDItem()
        {

        }


        public void RecoverDItems()
        {

        }
    }
}
