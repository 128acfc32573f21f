/*
 * Carries one database command in both SQL dialects together with its parameters; Database chooses
 * the text and the parameter style from DatabaseEngine.
 */
using System.Collections.Generic;

namespace ServerSettingsTool
{
    internal class SqlCommandArgs
    {
        /// <summary>
        /// 数据库引擎
        /// </summary>
        public EnumDatabaseEngine DatabaseEngine { get; set; }

        /// <summary>
        /// 数据库连接
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// SQL Server命令
        /// </summary>
        public string SQLServerCommandText { get; set; }

        /// <summary>
        /// MySql命令
        /// </summary>
        public string MySqlCommandText { get; set; }

        /// <summary>
        /// 传入参数组
        /// </summary>
        public List<SqlParameterArgs> SqlParameterList = new List<SqlParameterArgs>();
    }

    /// <summary>
    /// Holds a bare parameter name without '@' or '?', because Database adds the prefix per engine;
    /// the name must match the placeholder in the command text that engine runs.
    /// </summary>
    internal class SqlParameterArgs
    {
        /// <summary>
        /// 参数名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 参数值
        /// </summary>
        public object Value { get; set; }

        public SqlParameterArgs() { }

        public SqlParameterArgs(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }
}
