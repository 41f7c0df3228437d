/*
 * Menu command that takes a group name and grid from its owner dictionary and has FileSet hide
 * columns or set their widths from the field XML.
 */
using LZTools.Dal;
using System.Collections.Generic;
using System.Windows.Forms;
using ICSharpCode.Core;

namespace SJZD
{
    /// <summary>
    /// 自动隐藏菜单项命令
    /// </summary>
    class AutoHideColumnsCommand:AbstractMenuCommand
    {
        public override void Run()
        {
            // The direct cast throws if Owner is another type; a null owner ends the command with
            // no change.
            Dictionary<string, DataGridView> OwnerDic = (Dictionary<string, DataGridView>)this.Owner;
            if (OwnerDic == null)
            {
                return;
            }
            else
            {
                foreach(KeyValuePair<string,DataGridView> OwnerPair in OwnerDic)
                {
                   IFileSet fileSet = new FileSet();
                   fileSet.AutoHideColumns(OwnerPair.Key, OwnerPair.Value);
                   // Only the first pair is used, so any later entries are ignored.
                   break;
                }
            }
        }
    }
}
