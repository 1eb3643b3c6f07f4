/*
 * Lets the user move the project to another chip part number and choose a resolution for it. The
 * constructor shows the current part and the size passed in. The combo handler refills the size
 * boxes for whichever part is picked. Convert parses both sizes first, then sets the global part
 * number, tells the manager and stores the sizes in the public properties.
 */
using System.Windows;
using System.Windows.Controls;
using SolriTor.General;
using SolriTor.GUIProject;
using SolriTor.GUIProject.Manager;

namespace SolriTor
{
    /// <summary>
    /// Interaction logic for ConvertProjectWindow.xaml
    /// </summary>
    public partial class ConvertProjectWindow : Window
    {
        private PartNumber curPartNum;
        private PRIVEVIOProjectManager manager;
        public int CurResolutionW { get; set; }
        public int CurResolutionH { get; set; }
        public ConvertProjectWindow(PRIVEVIOProjectManager projectManager, int width, int height)
        {
            InitializeComponent();
            manager = projectManager;
            curPartNum = CommonUtil.CurrentPartNum;
            
            CurResolutionW = width;
            CurResolutionH = height;

            curICTypeTextBox.Text = curPartNum.ToString();
            
            comboBoxTargetICType.ItemsSource = ICFeature.PartNumList;
            // Selecting the current part leads the selection handler into its first branch, which
            // shows the width and height passed to the constructor.
            comboBoxTargetICType.SelectedItem = curPartNum;
            textBoxHeight.Text = CurResolutionH.ToString();
            textBoxWidth.Text = CurResolutionW.ToString();
        }

        private void ComboBoxTargetICType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            // Picking the project's own part restores the size passed to the constructor instead
            // of that chip's screen size, and any other part shows the size ICFeature reports for
            // it, so switching away and back returns the boxes to CurResolutionW and
            // CurResolutionH.
            if ((PartNumber)box.SelectedItem == curPartNum)
            {
                textBoxHeight.Text = CurResolutionH.ToString();
                textBoxWidth.Text = CurResolutionW.ToString();
            }
            else
            {
                Size size = ICFeature.QueryICTypeScreenSize((PartNumber)box.SelectedItem);
                textBoxHeight.Text = size.Height.ToString();
                textBoxWidth.Text = size.Width.ToString();
            }
            
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ButtonConvert_Click(object sender, RoutedEventArgs e)
        {
            // The sizes are parsed before the chip type is switched globally, so text that is not
            // a number leaves the project as it was and the dialog open.
            int width;
            int height;
            if (!int.TryParse(textBoxWidth.Text, out width) || !int.TryParse(textBoxHeight.Text, out height))
            {
                MessageBox.Show("Please enter resolution!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            CommonUtil.CurrentPartNum = (PartNumber)comboBoxTargetICType.SelectedItem;
            manager.UpdateChipType((PartNumber)comboBoxTargetICType.SelectedItem);
            // CurResolutionW and CurResolutionH are public, so after the window closes they still
            // hold the parsed sizes for any code that kept a reference to the window.
            CurResolutionW = width;
            CurResolutionH = height;
            curICTypeTextBox.Text = comboBoxTargetICType.SelectedItem.ToString();
            
            this.Close();
        }
    }
}
