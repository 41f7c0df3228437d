/*
 * Menu command, tied to a fixed right entry, that opens the field management dialog for the
 * current user.
 */
using Base;
using Base.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace SJZD
{
    /// <summary>
    /// 权限菜单
    /// </summary>
    class FieldSetCommand : BaseFormRightDisplayCommand
    {
        /// <summary>
        /// 权限菜单信息
        /// </summary>
        private static RightInfo rightInfo = new BaseRightInfo("字段管理", "字段管理", "管理", "管理");
        /// <summary>
        /// 权限菜单信息
        /// </summary>
        protected override RightInfo RightInfo
        {
            get
            {
                return rightInfo;
            }
        }
        /// <summary>
        /// 显示菜单界面
        /// </summary>
        public override void Run()
        {
            // The user id comes from the shared RightManager state. The dialog is shown modally,
            // so Run returns only after it closes.
            string userId = RightManager.RightInfo.UserId;
            FieldManager fg = new FieldManager(userId);
            fg.ShowDialog();
        }
        /// <summary>
        /// 菜单对象(如果需要显示菜单也显示权限，表示该菜单的界面对象)
        /// </summary>
        protected override DockContent Instance
        {
            // No DockContent is supplied; Run shows its own dialog instead.
            get { return null; }
        }
    }
}
