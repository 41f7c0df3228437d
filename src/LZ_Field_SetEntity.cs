/*
 * One LZ_Field_Set row. FieldManager's grid shows these four properties as its columns.
 */
namespace SJZD
{
    /// <summary>
    /// 字段设置表LZ_Field_Set的实体
    /// </summary>
    class LZ_Field_SetEntity
    {
        public string Code { get; set; }
        public string GroupName { get; set; }
        public int? DisplayWidth { get; set; }
        public string DisplayName { get; set; }
    }
}
