/*
 * Lazily creates one shared RelayCommand that passes its parameter to Test; the setter can replace
 * it, and the getter rebuilds it only when it is null.
 */
using SolriTor.Command;


namespace SolriTor.PRIVEVIOWidget.Widget
{
    public static class ToolCommands
    {
        private static RelayCommand<object> testCommand;
        public static RelayCommand<object> TestCommand
        {
            get
            {
                if (testCommand == null)
                {
                    testCommand = new RelayCommand<object>((o) => Test(o));
                }
                return testCommand;
            }
            set => testCommand = value;
        }

        private static void Test(object o)
        {
        }

    }
}
