/*
 * Reads field settings and version stamps through CommonSrv. Each LZ_Field_Set row becomes an
 * LZ_Field_SetEntity, and a version row lets callers tell whether the stored settings have
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace SJZD
{
    /// <summary>
    /// 字段设置及版本号的数据读取类
    /// </summary>
    class DataHelper
    {
        /// <summary>
        /// 获取字段设置表中的数据
        /// </summary>
        /// <param name="groupName">组名，为空则获取所有的组</param>
        public List<LZ_Field_SetEntity> GetData(string groupName)
        {
            string sql = "select CODE,GROUPNAME,DISPLAYWIDTH,DISPLAYNAME from LZ_Field_Set";
            // A null or empty groupName runs the query with no filter, so every group comes back.
            // Otherwise the name is bound as @p0, the first value after the SQL.
            DataSet ds = string.IsNullOrEmpty(groupName) ? CommonSrv.GetRecord(sql) : CommonSrv.GetRecord(sql + " where GROUPNAME=@p0", groupName);
            List<LZ_Field_SetEntity> list = new List<LZ_Field_SetEntity>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                LZ_Field_SetEntity entity = new LZ_Field_SetEntity();
                // Convert.ToString turns a NULL column into an empty string, not null.
                entity.Code = Convert.ToString(row["CODE"]);
                entity.GroupName = Convert.ToString(row["GROUPNAME"]);
                entity.DisplayWidth = Convert.ToInt32(row["DISPLAYWIDTH"]);
                entity.DisplayName = Convert.ToString(row["DISPLAYNAME"]);
                list.Add(entity);
            }
            return list;
        }
        /// <summary>
        /// 获取版本表中该版本名的版本号
        /// </summary>
        /// <param name="versionName">版本名</param>
        public string GetVersion(string versionName)
        {
            DataSet ds = CommonSrv.GetRecord("select VERSION from LZ_Version where VERSIONNAME=@p0", versionName);
            // A version name with no row gives null instead of an error. If several rows match,
            // only the first counts.
            return ds.Tables[0].Rows.Count == 0 ? null : Convert.ToString(ds.Tables[0].Rows[0]["VERSION"]);
        }
    }
}
