// The shell's stand-in (the desktop shell can't be had here): signs a user in, shows one grid whose
// group and column headers come from the command line, and runs the SJZD plug-in's commands from a
// menu, created by class name with Owner set to { group -> grid }, as the shell's add-in tree does.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Base;
using ICSharpCode.Core;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            RightManager.RightInfo = new RightInfo { UserId = "admin" };
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill };
            for (int i = 1; i < args.Length; i++)
            {
                grid.Columns.Add(args[i], args[i]);
            }
            Dictionary<string, DataGridView> owner = new Dictionary<string, DataGridView> { { args[0], grid } };
            MenuStrip menu = new MenuStrip();
            string[,] items = { { "字段管理", "FieldSetCommand" }, { "转换标题", "ChangeShowHeaderCommand" }, { "自动隐藏", "AutoHideColumnsCommand" } };
            for (int i = 0; i < items.GetLength(0); i++)
            {
                string command = items[i, 1];
                menu.Items.Add(items[i, 0], null, delegate
                {
                    AbstractMenuCommand cmd = (AbstractMenuCommand)Assembly.Load("SJZD").CreateInstance("SJZD." + command);
                    cmd.Owner = owner;
                    cmd.Run();
                    // Mono repaints a renamed header only when asked.
                    grid.Invalidate();
                });
            }
            Form form = new Form { Text = "SJZD: " + args[0], MainMenuStrip = menu };
            form.Controls.Add(grid);
            form.Controls.Add(menu);
            Application.Run(form);
        }
    }
}
