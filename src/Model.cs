/*
 * Option enums for database engine, translation engine and file storage. Each member has an
 * explicit numeric value and a Description attribute holding its display label.
 */
using System.ComponentModel;

namespace ServerSettingsTool
{
    /// <summary>
    /// Both database engine combo boxes in MainWindow are bound to this enum.
    /// </summary>
    public enum EnumDatabaseEngine
    {
        [Description("SQL Server")]
        SQLServer = 0,
        [Description("MySQL")]
        MySql = 1,
    }

    /// <summary>
    /// 翻译引擎类型
    /// </summary>
    public enum EnumTranslationEngine
    {
        [Description("不开启")]
        No = 0,
        [Description("百度")]
        Baidu = 1,
        [Description("有道")]
        Youdao = 2,
    }

    /// <summary>
    /// 静态资源存储方式 static: 服务器本地 alioss: 阿里云对象存储
    /// </summary>
    public enum EnumFileStore
    {
        [Description("服务器本地存储")]
        Static = 0,
        [Description("转存至阿里云OSS")]
        Alioss = 1,
    }
}
