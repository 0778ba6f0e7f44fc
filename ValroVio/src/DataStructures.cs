using System.Windows.Forms;

namespace ValroVio
{
}
