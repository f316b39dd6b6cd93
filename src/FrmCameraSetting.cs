/*
 * A settings form with only its designer-set size and title.
 */
using System.Windows.Forms;

namespace SmartCamera
{
    public partial class FrmCameraSetting : Form
    {
        public FrmCameraSetting()
        {
            InitializeComponent();
        }
    }
}
