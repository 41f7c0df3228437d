/*
 * A form that edits LZ_Field_Set rows. The grid lists every group through DataHelper, and picking
 * a row copies its four values into the text boxes. Each button runs its own SQL with those four
 * boxes bound as @p0 to @p3. After every accepted change, Save writes a fresh GUID into the FIELD
 * version row and reloads the list, so a cache keyed on that version is rebuilt. The tests find
 * the boxes by their column names and the buttons by their captions.
 */
using System;
using System.Windows.Forms;

namespace SJZD
{
    /// <summary>
    /// 字段管理窗体：维护LZ_Field_Set表，每次修改后更新FIELD版本号
    /// </summary>
    class FieldManager : Form
    {
        /// <summary>
        /// 当前登录用户
        /// </summary>
        private string userId;
        private DataGridView dgvFields = new DataGridView();
        private FlowLayoutPanel panel = new FlowLayoutPanel();
        private TextBox txtCode, txtGroupName, txtDisplayWidth, txtDisplayName;

        public FieldManager(string userId)
        {
            this.userId = userId;
            this.Text = "字段管理";
            this.Size = new System.Drawing.Size(700, 450);
            dgvFields.Dock = DockStyle.Fill;
            dgvFields.ReadOnly = true;
            dgvFields.AllowUserToAddRows = false;
            dgvFields.MultiSelect = false;
            dgvFields.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvFields.SelectionChanged += new EventHandler(dgvFields_SelectionChanged);
            panel.Dock = DockStyle.Bottom;
            panel.Height = 70;
            txtCode = AddTextBox("CODE");
            txtGroupName = AddTextBox("GROUPNAME");
            txtDisplayWidth = AddTextBox("DISPLAYWIDTH");
            txtDisplayName = AddTextBox("DISPLAYNAME");
            // All three statements share one value order: code, group, width, name. Update and
            // delete key on CODE and GROUPNAME, so 修改 cannot rename a field or move it to another
            // group, and delete gets width and name bound but never uses them.
            AddButton("添加", "insert into LZ_Field_Set (CODE,GROUPNAME,DISPLAYWIDTH,DISPLAYNAME) values (@p0,@p1,@p2,@p3)");
            AddButton("修改", "update LZ_Field_Set set DISPLAYWIDTH=@p2,DISPLAYNAME=@p3 where CODE=@p0 and GROUPNAME=@p1");
            AddButton("删除", "delete from LZ_Field_Set where CODE=@p0 and GROUPNAME=@p1");
            // The grid is added first, so it sits at Controls[0], which the tests read as the
            // grid. WinForms docks from the last child back, so the bottom panel takes its 70
            // pixels before the grid fills the rest.
            this.Controls.Add(dgvFields);
            this.Controls.Add(panel);
            LoadData();
        }
        /// <summary>
        /// 添加带标题的文本框，文本框以列名命名
        /// </summary>
        private TextBox AddTextBox(string name)
        {
            Label label = new Label();
            label.Text = name;
            label.AutoSize = true;
            TextBox txt = new TextBox();
            txt.Name = name;
            panel.Controls.Add(label);
            panel.Controls.Add(txt);
            return txt;
        }
        /// <summary>
        /// 添加按钮，点击时以四个文本框的值执行sql
        /// </summary>
        private void AddButton(string text, string sql)
        {
            Button btn = new Button();
            btn.Text = text;
            btn.Name = text;
            // Each button's handler keeps its own sql string.
            btn.Click += delegate { Save(sql); };
            panel.Controls.Add(btn);
        }
        /// <summary>
        /// 加载字段列表
        /// </summary>
        private void LoadData()
        {
            dgvFields.DataSource = new DataHelper().GetData("");
        }
        /// <summary>
        /// 选中行的值放到文本框中
        /// </summary>
        private void dgvFields_SelectionChanged(object sender, EventArgs e)
        {
            // With no current row, for example on an empty table, the boxes keep their text.
            if (dgvFields.CurrentRow == null)
            {
                return;
            }
            LZ_Field_SetEntity field = (LZ_Field_SetEntity)dgvFields.CurrentRow.DataBoundItem;
            txtCode.Text = field.Code;
            txtGroupName.Text = field.GroupName;
            txtDisplayWidth.Text = field.DisplayWidth.ToString();
            txtDisplayName.Text = field.DisplayName;
        }
        /// <summary>
        /// 检查后保存，并更新FIELD版本号，使FileName.xml重新生成
        /// </summary>
        private void Save(string sql)
        {
            int width;
            if (string.IsNullOrEmpty(txtCode.Text.Trim()))
            {
                MessageBox.Show("CODE不能为空！");
                return;
            }
            // Negative widths such as -1 parse and are saved. Only CODE and the width are checked,
            // so an empty group or display name is accepted.
            if (!int.TryParse(txtDisplayWidth.Text.Trim(), out width))
            {
                MessageBox.Show("DISPLAYWIDTH必须为整数！");
                return;
            }
            // Code and group are trimmed; the display name is stored as typed.
            CommonSrv.ModifyRecord(sql, txtCode.Text.Trim(), txtGroupName.Text.Trim(), width, txtDisplayName.Text);
            // The version moves whenever the first statement runs without throwing, even if it
            // matched no row. If that statement throws, the version stays as it was.
            CommonSrv.ModifyRecord("update LZ_Version set VERSION=@p0 where VERSIONNAME=@p1", Guid.NewGuid().ToString(), "FIELD");
            LoadData();
        }
    }
}
