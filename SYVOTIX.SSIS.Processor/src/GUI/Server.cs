using System.Windows.Forms;

namespace SYVOTIX.SSIS.Processor.GUI
{
}
