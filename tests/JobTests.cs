/*
 * xUnit tests that drive the plug-in the way the shell does. Each test rebuilds the Sqlite
 * database from Schema.sql, seeds four field rows and deletes the FileName.xml cache. It then runs
 * commands by class name against real grids or calls FileSet directly. The FieldManager test
 * scripts its form from two timers and expects Run to return only once that form closes. The
 * settings test loads CommonSrv afresh in a separate AppDomain, so its static setup reads a
 * throwaway config.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Base;
using ICSharpCode.Core;
using Xunit;

namespace SJZD.Tests
{
    /// <summary>
    /// The jobs through the commands and FileSet, on a real grid and the database made from
    /// src/Schema.sql. Each test starts from a new database and no FileName.xml.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// FileName.xml beside the startup path is the cache file. The cache test reads its root
        /// VERSION attribute.
        /// </summary>
        static readonly string xmlPath = Path.Combine(Application.StartupPath, "FileName.xml");

        public JobTests()
        {
            DbConnectionStringBuilder cs = new DbConnectionStringBuilder();
            cs.ConnectionString = ConfigurationManager.AppSettings["MainConnectionString"];
            // Data Source in the connection string names the Sqlite file. Deleting it gives each
            // test an empty database before Schema.sql recreates the tables.
            File.Delete((string)cs["Data Source"]);
            File.Delete(xmlPath);
            CommonSrv.AddRecord(File.ReadAllText("Schema.sql"));
            // The seed rows cover each case the tests rely on. A width of 80 sets the width, 0
            // hides the column and -1 leaves the width alone. USER_NAME's empty display name
            // leaves its header unchanged, and MEMO sits in another group.
            Field("USER_ID", "users", 80, "用户编号");
            Field("USER_NAME", "users", 0, "");
            Field("PWD", "users", -1, "密码");
            Field("MEMO", "other", 50, "备注");
        }

        static void Field(string code, string group, int width, string name)
        {
            CommonSrv.AddRecord("insert into LZ_Field_Set (CODE,GROUPNAME,DISPLAYWIDTH,DISPLAYNAME) values (@p0,@p1,@p2,@p3)", code, group, width, name);
        }

        /// <summary>
        /// Each column's name and header text are both the given text, so a lookup by either one
        /// finds it.
        /// </summary>
        static DataGridView Grid(params string[] headers)
        {
            DataGridView dg = new DataGridView();
            foreach (string header in headers)
            {
                dg.Columns.Add(header, header);
            }
            return dg;
        }

        /// <summary>Creates the command by class name and runs it, as the shell's add-in tree does.</summary>
        static void Run(string command, string group, DataGridView dg)
        {
            AbstractMenuCommand cmd = (AbstractMenuCommand)typeof(FileSet).Assembly.CreateInstance("SJZD." + command);
            // Owner maps the one group name to the grid, the shape the commands read.
            cmd.Owner = new Dictionary<string, DataGridView> { { group, dg } };
            cmd.Run();
        }

        static string[] Headers(DataGridView dg)
        {
            List<string> headers = new List<string>();
            foreach (DataGridViewColumn column in dg.Columns)
            {
                headers.Add(column.HeaderText);
            }
            return headers.ToArray();
        }

        [Fact]
        public void ChangeShowHeader_RenamesTheGroupsColumns_OrAllWithNoGroup()
        {
            DataGridView dg = Grid("USER_ID", "USER_NAME", "PWD", "MEMO");
            Run("ChangeShowHeaderCommand", "users", dg);
            // Only the users group applies. USER_ID and PWD are renamed, USER_NAME keeps its
            // header because its display name is empty, and MEMO, in group other, is untouched.
            Assert.Equal(new[] { "用户编号", "USER_NAME", "密码", "MEMO" }, Headers(dg));

            DataGridView all = Grid("user_id", "MEMO");
            // With an empty group every row applies. The lower-case user_id still matches USER_ID,
            // so the test expects matching to ignore case.
            new FileSet().ChangeShowHeader("", all);
            Assert.Equal(new[] { "用户编号", "备注" }, Headers(all));
        }

        [Fact]
        public void AutoHideColumns_HidesOnZero_SetsWidth_LeavesMinusOne()
        {
            DataGridView dg = Grid("USER_ID", "USER_NAME", "PWD", "MEMO");
            int width = dg.Columns["PWD"].Width;
            Run("AutoHideColumnsCommand", "users", dg);
            Assert.Equal(80, dg.Columns["USER_ID"].Width);
            Assert.False(dg.Columns["USER_NAME"].Visible);
            // PWD's -1 keeps the grid's default width, read before the run. MEMO keeps its width
            // because it is outside the group.
            Assert.Equal(width, dg.Columns["PWD"].Width);
            Assert.Equal(width, dg.Columns["MEMO"].Width);

            DataGridView all = Grid("MEMO");
            // A null group also means all groups, so MEMO gets its width of 50.
            new FileSet().AutoHideColumns(null, all);
            Assert.Equal(50, all.Columns["MEMO"].Width);
        }

        [Fact]
        public void HeaterAndHide_SetsWidthThenHeader_LeavesMinusOneWidth_AndCachesEveryGroup()
        {
            DataGridView dg = Grid("USER_ID", "USER_NAME", "PWD");
            int width = dg.Columns["PWD"].Width;
            new FileSet().HeaterAndHide("users", dg);
            Assert.Equal(new[] { "用户编号", "USER_NAME", "密码" }, Headers(dg));
            Assert.Equal(80, dg.Columns[0].Width);
            Assert.False(dg.Columns[1].Visible);
            Assert.Equal(width, dg.Columns[2].Width);

            DataGridView other = Grid("MEMO");
            // These later calls run on new FileSet instances and still find group other and all
            // groups, which the test name credits to the cache holding every group.
            new FileSet().HeaterAndHide("other", other);
            Assert.Equal("备注", other.Columns[0].HeaderText);

            DataGridView all = Grid("PWD");
            new FileSet().HeaterAndHide("", all);
            Assert.Equal("密码", all.Columns[0].HeaderText);
            Assert.Equal(width, all.Columns[0].Width);
        }

        [Fact]
        public void Cache_IsRebuiltOnlyWhenTheVersionDiffers_OrOnReLoadDown()
        {
            Run("ChangeShowHeaderCommand", "users", Grid("USER_ID"));
            // The row changes but the FIELD version stays at 1, so the next run still shows the
            // cached name.
            CommonSrv.ModifyRecord("update LZ_Field_Set set DISPLAYNAME=@p0 where CODE=@p1", "编号", "USER_ID");
            DataGridView same = Grid("USER_ID");
            Run("ChangeShowHeaderCommand", "users", same);
            Assert.Equal("用户编号", same.Columns[0].HeaderText);

            // Moving the version to 2 makes the next run rebuild the cache. The header then shows
            // 编号, and FileName.xml records version 2.
            CommonSrv.ModifyRecord("update LZ_Version set VERSION=@p0 where VERSIONNAME=@p1", "2", "FIELD");
            DataGridView changed = Grid("USER_ID");
            Run("ChangeShowHeaderCommand", "users", changed);
            Assert.Equal("编号", changed.Columns[0].HeaderText);
            XmlDocument file = new XmlDocument();
            file.Load(xmlPath);
            Assert.Equal("2", file.DocumentElement.Attributes["VERSION"].Value);

            CommonSrv.ModifyRecord("update LZ_Field_Set set DISPLAYNAME=@p0 where CODE=@p1", "号", "USER_ID");
            // ReLoadDown rebuilds the cache without any version change, so the third name shows.
            new FileSet().ReLoadDown();
            DataGridView reloaded = Grid("USER_ID");
            Run("ChangeShowHeaderCommand", "users", reloaded);
            Assert.Equal("号", reloaded.Columns[0].HeaderText);
        }

        [Fact]
        public void FieldManager_RefusesBadInput_AddsModifiesDeletes_AndMovesTheVersion()
        {
            RightManager.RightInfo = new RightInfo { UserId = "tester" };
            int messages = 0;
            Exception error = null;
            Timer act = new Timer { Interval = 50 }, closer = new Timer { Interval = 50 };
            // Any form beyond the first is counted as a message box and closed, so the refusals in
            // Save do not block the script.
            closer.Tick += delegate
            {
                if (Application.OpenForms.Count > 1)
                {
                    messages++;
                    Application.OpenForms[1].Close();
                }
            };
            act.Tick += delegate
            {
                // Stopping the timer first makes the script run only once. It takes the first open
                // form to be the field dialog.
                act.Stop();
                Form dialog = Application.OpenForms[0];
                Action<string, string, string, string, string> enter = (code, group, width, name, button) =>
                {
                    dialog.Controls.Find("CODE", true)[0].Text = code;
                    dialog.Controls.Find("GROUPNAME", true)[0].Text = group;
                    dialog.Controls.Find("DISPLAYWIDTH", true)[0].Text = width;
                    dialog.Controls.Find("DISPLAYNAME", true)[0].Text = name;
                    ((Button)dialog.Controls.Find(button, true)[0]).PerformClick();
                };
                try
                {
                    // A blank CODE and a width of "ten" both fail the checks in Save. The table
                    // keeps its four rows and the version stays at 1.
                    enter(" ", "users", "10", "新列", "添加");
                    enter("NEW_COL", "users", "ten", "新列", "添加");
                    Assert.Equal(2, messages);
                    Assert.Equal(4, Rows("select * from LZ_Field_Set").Count);
                    Assert.Equal("1", Version());

                    // An accepted insert moves the version away from 1. 修改 then changes the width
                    // from 0 to 60, keyed on CODE and GROUPNAME.
                    enter("NEW_COL", "users", "0", "新列", "添加");
                    Assert.Equal(5, Rows("select * from LZ_Field_Set").Count);
                    Assert.NotEqual("1", Version());
                    enter("NEW_COL", "users", "60", "新列", "修改");
                    Assert.Equal(60, Convert.ToInt32(Rows("select DISPLAYWIDTH from LZ_Field_Set where CODE='NEW_COL'")[0][0]));

                    DataGridView fields = (DataGridView)dialog.Controls[0];
                    // The test expects PWD at row 2 in seed order. Making that row current fires
                    // SelectionChanged, which fills the CODE box that 删除 then uses.
                    fields.CurrentCell = fields.Rows[2].Cells[0];
                    Assert.Equal("PWD", dialog.Controls.Find("CODE", true)[0].Text);
                    ((Button)dialog.Controls.Find("删除", true)[0]).PerformClick();
                    Assert.Empty(Rows("select * from LZ_Field_Set where CODE='PWD'"));
                }
                catch (Exception e)
                {
                    // Failures are kept here rather than thrown from the timer. The dialog is
                    // closed either way, so Run returns and the error is reported below.
                    error = e;
                }
                closer.Stop();
                dialog.Close();
            };
            act.Start();
            closer.Start();
            Run("FieldSetCommand", "users", Grid());
            Assert.True(error == null, error?.ToString());

            DataGridView dg = Grid("NEW_COL", "PWD");
            // The version moved by the dialog makes the cache rebuild. NEW_COL gets its saved
            // header and its width of 60, while the deleted PWD keeps its code as its header.
            Run("AutoHideColumnsCommand", "users", dg);
            Run("ChangeShowHeaderCommand", "users", dg);
            Assert.Equal(new[] { "新列", "PWD" }, Headers(dg));
            Assert.Equal(60, dg.Columns[0].Width);
        }

        static DataRowCollection Rows(string sql)
        {
            return CommonSrv.GetRecord(sql).Tables[0].Rows;
        }

        static string Version()
        {
            return (string)Rows("select VERSION from LZ_Version where VERSIONNAME='FIELD'")[0][0];
        }

        [Theory]
        [InlineData("Oracle", "Data Source=x.db", "DbHelperProvider")]
        [InlineData("Sqlite", "", "MainConnectionString")]
        public void CommonSrv_StopsWithItsOwnMessageOnBadSettings(string provider, string connection, string named)
        {
            // The temporary config sets both values CommonSrv reads: DbHelperProvider and
            // MainConnectionString.
            string config = Path.GetTempFileName();
            File.WriteAllText(config, "<configuration><appSettings><add key='DbHelperProvider' value='" + provider
                + "'/><add key='MainConnectionString' value='" + connection + "'/></appSettings></configuration>");
            AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config };
            // A new AppDomain with that config file has its own copy of CommonSrv's static state,
            // so its setup runs again with these settings.
            AppDomain domain = AppDomain.CreateDomain("settings", null, setup);
            try
            {
                // Probe derives from MarshalByRefObject, so the call runs inside the new domain
                // and only its string comes back.
                Probe probe = (Probe)domain.CreateInstanceAndUnwrap(typeof(Probe).Assembly.FullName, typeof(Probe).FullName);
                // Oracle is not a known provider, and an empty connection string is refused.
                // Either way, the message must name the setting at fault.
                Assert.Contains(named, probe.Error());
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }

        public class Probe : MarshalByRefObject
        {
            public string Error()
            {
                try
                {
                    CommonSrv.GetRecord("select 1");
                    return "";
                }
                catch (TypeInitializationException e)
                {
                    // A failure in CommonSrv's static setup reaches the caller wrapped in
                    // TypeInitializationException. Its inner message is the one the test checks.
                    return e.InnerException.Message;
                }
            }
        }
    }
}
