/*
 * Thin horizontal spacer whose black line and margins come from InitializeComponent.
 */
using System.Windows.Forms;

namespace lorveno.gui
{
    public partial class HRVSpace : UserControl
    {
        public HRVSpace()
        {
            InitializeComponent();
        }
    }
}
