/*
 * A contract for applying LZ_Field_Set settings, chosen by group, to a grid's column headers and
 * widths.
 */
using System.Windows.Forms;

namespace SJZD
{
    /// <summary>
    /// 文件工具接口
    /// </summary>
    public interface IFileSet
    {
        void ChangeShowHeader(string groupName, DataGridView dg);

        void AutoHideColumns(string groupName, DataGridView dg);
    }
}
