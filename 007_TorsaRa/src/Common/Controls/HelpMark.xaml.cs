/*
 * Help mark that opens its description popup while the pointer is over it and closes it on leave.
 * Its text is set in code through SetHelpInstruction.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace TorsaRa.Common.Controls
{
    public partial class HelpMark : UserControl
    {
        public HelpMark()
        {
            InitializeComponent();
        }

        public void SetHelpInstruction(string instruction)
        {
            // Writes straight into the popup's text block, so the text can change while the popup
            // is shown.
            HelpInstructionText.Text = instruction;
        }

        private void HelpMark_MouseEnter(object sender, MouseEventArgs e)
        {
            HelpMarkDescription.IsOpen = true;
        }

        private void HelpMark_MouseLeave(object sender, MouseEventArgs e)
        {
            HelpMarkDescription.IsOpen = false;
        }
    }
}
