/*
 * Adjusts DataGridView columns from a local XML cache of field settings that is kept in step with
 * the database. Each public method first calls IsSameVersion, which compares the file's VERSION
 * attribute with the database's FIELD version. On a mismatch or a missing file, ReLoadDown deletes
 * the file and CreateXml rebuilds it from DataHelper rows. The parsed document sits in a static
 * field shared by every instance, so it is loaded from disk once unless rebuilt. Columns are
 * matched to FIELD nodes by trimmed, lower-cased header text, optionally narrowed to one group.
 */
using LZTools.Dal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace SJZD
{
    /// <summary>
    /// 文件工具类
    /// </summary>
    public  class FileSet:IFileSet
    {
        /// <summary>
        /// 转换DataGridView中标题的值和Xml文件相对应的值
        /// </summary>
        /// <param name="groupName">窗体的名字</param>
        /// <param name="dg">DataGridView控件</param>
        public  void ChangeShowHeader(string groupName, DataGridView dg)
        {
            // This name is relative, so it resolves against the current working directory. It is
            // read only if the cached document is still null after the version check.
            string filePath = "FileName.xml";
            XmlNodeList list;
            if (!IsSameVersion())    //如果版本不一样，那就要重新建立Xml文件，并且进行同步
            {
                ReLoadDown();
            }
            if (xd == null)
            {
                xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(filePath);
            }
            list = xd.GetElementsByTagName("FIELD");
            // For each column, the FIELD nodes are scanned until the first match, so the work
            // grows with columns times nodes.
            foreach (DataGridViewColumn dv in dg.Columns)  
            {
                foreach (XmlNode node in list)
                {
                    if (string.IsNullOrEmpty(groupName))  //如果名称为空，那么转换所有的列的Name
                    {
                        // Case and surrounding spaces are ignored: a header " UserName " matches a
                        // CODE of "username".
                        if (node.Attributes["CODE"].Value.Trim().ToLower() == dv.HeaderText.Trim().ToLower())
                        {

                            // An empty DISPLAYNAME keeps the current header. Once a header is
                            // replaced, a second run compares the display name rather than the
                            // code, so that column no longer matches.
                            dv.HeaderText = string.IsNullOrEmpty(node.Attributes["DISPLAYNAME"].Value) ? dv.HeaderText : node.Attributes["DISPLAYNAME"].Value;
                            break;

                        }
                    }
                    else //否则按组名和列名来转换名称
                    {
                        // The node's GROUPNAME is trimmed and lower-cased, but groupName is
                        // compared as passed, so it must already be lower case to match.
                        if (node.Attributes["CODE"].Value.Trim().ToLower() == dv.HeaderText.Trim().ToLower() && node.Attributes["GROUPNAME"].Value.Trim().ToLower() == groupName)
                        {

                            dv.HeaderText = string.IsNullOrEmpty(node.Attributes["DISPLAYNAME"].Value) ? dv.HeaderText : node.Attributes["DISPLAYNAME"].Value;
                            break;
                        }
                    }   
                }
            }  
        }
      /// <summary>
      /// 根据XML文件来配置列是否隐藏，是否赋予列宽度
      /// </summary>
      /// <param name="groupName">该DataGridView控件对应的分组名</param>
      /// <param name="dg">需要隐藏列的DataGridView对象</param>
        public  void AutoHideColumns(string groupName, DataGridView dg)
        {
            XmlNodeList list;
            if (!IsSameVersion())
            {
                ReLoadDown();
            }
            if (xd == null)
            {
                xd = new XmlDocument();
                xd.XmlResolver = null;

                xd.Load(_filePath);

            }
            list = xd.GetElementsByTagName("FIELD");
            foreach (DataGridViewColumn dv in dg.Columns)
            {
                foreach (XmlNode node in list)
                {
                    if (string.IsNullOrEmpty(groupName))   //如果组名为空那么直接按列名转换
                    {
                        if(node.Attributes["CODE"].Value.Trim().ToLower()==dv.HeaderText.Trim().ToLower())
                        {
                            // Width rules: -1 leaves the column untouched, 0 hides it, and any
                            // other value becomes the width, so "120" sets Width to 120. A
                            // non-numeric value makes Convert.ToInt32 throw a FormatException.
                            if (Convert.ToInt32(node.Attributes["DISPALYWIDTH"].Value) == -1)   //如果配置文件中显示宽度为-1那么该列不进行任何处理
                            {
                                break;
                            }
                            else if (Convert.ToInt32(node.Attributes["DISPALYWIDTH"].Value) == 0) //如果是0那么就要隐藏当前的列
                            {
                                dv.Visible = false;
                            }
                            else  //否则赋予列宽度
	                        {
		                         dv.Width =  Convert.ToInt32(node.Attributes["DISPALYWIDTH"].Value);
	                        }
                            // This stops at the first matching node, so later nodes with the same
                            // CODE are not applied.
                            break;
                        }
                    }
                    else
                    {
                        if(node.Attributes["CODE"].Value.Trim().ToLower()==dv.HeaderText.Trim().ToLower() &&node.Attributes["GROUPNAME"].Value.Trim().ToLower()==groupName )
                        {
                            if (Convert.ToInt32(node.Attributes["DISPALYWIDTH"].Value) == -1)
                            {
                                // In the grouped branch a -1 width moves on to later FIELD nodes
                                // instead of stopping, so another matching node for this column
                                // can still apply.
                                continue;
                            }
                            else if (Convert.ToInt32(node.Attributes["DISPALYWIDTH"].Value) == 0)
                            {
                                dv.Visible = false;
                            }
                            else
                            {
                                dv.Width = Convert.ToInt32(node.Attributes["DISPALYWIDTH"].Value);
                            }
                            break;
                        }
                    }

                }
            }
   
        }
      /// <summary>
      /// 两个功能结合 ，转换列名及根据Xml来隐藏列及配置列的列宽
      /// </summary>
      /// <param name="groupName">该DataGridView对应的分组名</param>
      /// <param name="dg">DataGridView控件</param>
        public  void HeaterAndHide(string groupName, DataGridView dg)
        {
            // This relative name is read only if the cached document is still null after the
            // version check.
            string filePath = "FileName.xml";
            XmlNodeList list;
            if (!IsSameVersion())
            {
                // Like the other two methods, the shared file is rebuilt with every group.
                ReLoadDown();
            }
            if (xd == null)
            {
                xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(filePath);
            }
            list = xd.GetElementsByTagName("FIELD");
            foreach (DataGridViewColumn dv in dg.Columns)
            {
                foreach (XmlNode node in list)
                {
                    if (string.IsNullOrEmpty(groupName))
                    {
                        if (node.Attributes["CODE"].Value.Trim().ToLower() == dv.HeaderText.Trim().ToLower())
                        {
                            // The width rules match AutoHideColumns, except that a -1 width still
                            // lets the header be renamed below.
                            if (Convert.ToInt32(node.Attributes["DISPALYWIDTH"].Value) == 0)
                            {
                                dv.Visible = false;
                            }
                            else if (Convert.ToInt32(node.Attributes["DISPALYWIDTH"].Value) != -1)
                            {
                                dv.Width = Convert.ToInt32(node.Attributes["DISPALYWIDTH"].Value);
                            }
                            // The header is renamed after the width is applied. Matching has
                            // already used the original header text, so the rename does not affect
                            // this node.
                            dv.HeaderText = string.IsNullOrEmpty(node.Attributes["DISPLAYNAME"].Value) ? dv.HeaderText : node.Attributes["DISPLAYNAME"].Value;
                            break;
                        }
                    }
                    else
                    {
                        if (node.Attributes["CODE"].Value.Trim().ToLower() == dv.HeaderText.Trim().ToLower() && node.Attributes["GROUPNAME"].Value.Trim().ToLower() == groupName)
                        {
                            if (Convert.ToInt32(node.Attributes["DISPALYWIDTH"].Value) == 0)
                            {
                                dv.Visible = false;
                            }
                            else if (Convert.ToInt32(node.Attributes["DISPALYWIDTH"].Value) != -1)
                            {
                                dv.Width = Convert.ToInt32(node.Attributes["DISPALYWIDTH"].Value);
                            }
                            dv.HeaderText = string.IsNullOrEmpty(node.Attributes["DISPLAYNAME"].Value) ? dv.HeaderText : node.Attributes["DISPLAYNAME"].Value;
                            break;
                        }
                    }

                }
            }
        
        }
        /// <summary>
        /// 生成FileName.xml文件放到启动程序的路径下
        /// </summary>
        /// <param name="groupName">组名没有则为空</param>
        /// <param name="filePath">文件路径</param>
        private void CreateXml(string groupName, string filePath)
        {
            // Nothing is written if the file already exists, so ReLoadDown deletes it first.
            FileInfo file = new FileInfo(filePath);
            if (!file.Exists)
            {
                // A skeleton with an empty FIELDS root is written and then reloaded, so that nodes
                // can be added through XmlDocument.
                FileStream fs = file.Create();
                fs.Close();
                StreamWriter sw = file.CreateText();
                sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                sw.WriteLine("<FIELDS></FIELDS>");
                sw.Close();
                // Rows come from DataHelper.GetData for the given group name.
                List<LZ_Field_SetEntity> fields = dh.GetData(groupName); //获取数据库中的数据表
                xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(filePath);
                XmlNodeList list = xd.GetElementsByTagName("FIELDS");
                // The root records VERSIONNAME "FIELD" and the current database FIELD version,
                // which IsSameVersion later compares.
                list[0].Attributes.Append(xd.CreateAttribute("VERSIONNAME"));
                list[0].Attributes["VERSIONNAME"].Value = "FIELD";
                list[0].Attributes.Append(xd.CreateAttribute("VERSION")); 
                list[0].Attributes["VERSION"].Value = dh.GetVersion("FIELD");  
                foreach (LZ_Field_SetEntity field in fields)  
                {
                    // Each row becomes one FIELD element with CODE, GROUPNAME, DISPALYWIDTH and
                    // DISPLAYNAME, the attributes the public methods read.
                    XmlElement element = xd.CreateElement("FIELD");
                    element.Attributes.Append(xd.CreateAttribute("CODE"));
                    element.Attributes["CODE"].Value = field.Code;
                    element.Attributes.Append(xd.CreateAttribute("GROUPNAME"));
                    element.Attributes["GROUPNAME"].Value = field.GroupName;
                    element.Attributes.Append(xd.CreateAttribute("DISPALYWIDTH"));
                    element.Attributes["DISPALYWIDTH"].Value = field.DisplayWidth.Value.ToString();
                    element.Attributes.Append(xd.CreateAttribute("DISPLAYNAME"));
                    element.Attributes["DISPLAYNAME"].Value = field.DisplayName;
                    list[0].AppendChild(element);   
                }
                xd.AppendChild(list[0]);

                // Saving replaces the skeleton on disk. The static xd now holds the fresh
                // document, so the public methods skip loading it again.
                xd.Save(filePath);
            }
        }
        /// <summary>
        /// 删除Xml文件
        /// </summary>
        /// <param name="xmlPath">文件路径</param>
        private  void DeleteXml(string xmlPath)
        {
            FileInfo file = new FileInfo(xmlPath);
            if (file.Exists)
            {
                file.Delete();
            }
        }

        /// <summary>
        /// 重新生成Xml文件，无组名
        /// </summary>
        public void ReLoadDown()
        {
            // This rebuild is unconditional. The delete must come first, because CreateXml leaves
            // an existing file alone.
            DeleteXml(_filePath);
            CreateXml("", _filePath);
        }

        /// <summary>
        /// 重新生成Xml文件
        /// </summary>
        /// <param name="groupName">组名</param>
        private void ReLoadDown(string groupName)
        {
            // Same delete-then-create order, but only rows for the given group are written.
            DeleteXml(_filePath);
            CreateXml(groupName, _filePath);
        }

        /// <summary>
        /// 判断数据库中的版本号和本地版本号是否相同
        /// </summary>
        /// <returns>返回类型为TRUE则表示数据库中的版本号和本地版本相同，否则不相同</returns>
        private bool IsSameVersion()
        {
            // A missing file counts as a version mismatch, which makes the caller rebuild it.
            if (System.IO.File.Exists(_filePath))  //判断FileName.xml文件是否存在
            {
                // The document is read from disk only when nothing is cached, so later edits to
                // the file by other means are not picked up.
                if (xd == null)
                {
                    xd = new XmlDocument();
                    xd.XmlResolver = null;
                    xd.Load(_filePath);
                }
                XmlNodeList list = xd.GetElementsByTagName("FIELDS");    
                // This needs a FIELDS root with a VERSION attribute; a file without them throws a
                // NullReferenceException here.
                string version = list[0].Attributes["VERSION"].Value;     

                // The database version is fetched through GetVersion on every call, so each grid
                // adjustment costs one such call.
                if (version == dh.GetVersion("FIELD"))           
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Each FileSet gets its own DataHelper, while _filePath and xd are static and shared.
        /// </summary>
        private  DataHelper dh = new DataHelper();  
        /// <summary>
        /// 文件名及文件扩展名
        /// </summary>
        static string _filePath = Application.StartupPath + "\\FileName.xml";  
        /// <summary>
        /// This cached document is shared across all instances. IsSameVersion, CreateXml and the
        /// public methods set it; it is never reset to null, only replaced by a rebuild.
        /// </summary>
        static XmlDocument xd = null;   
    }
}
