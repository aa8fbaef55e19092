/*
 * Runs SQL against PostgreSQL through Npgsql with positional parameters and maps rows to models by
 * reflection. Command builds a new command and connection for every call, and each query method
 * opens and disposes that connection itself. GetModel sits on ExecuteTable, and Insert and Update
 * sit on ExecuteSql. Insert and Update take column names from the model's public properties, so
 * apart from the key a model must match its table column for column.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using Npgsql;

namespace EvreTix.Common
{
    /// <summary>
    /// 数据库访问（PostgreSQL），连接串为 web.config 中的 connectionStrings["Connection"]；参数依次为 @p0、@p1…
    /// </summary>
    public static class SqlHelper
    {
        private static NpgsqlCommand Command(string sql, object[] args)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(sql, new NpgsqlConnection(ConfigurationManager.ConnectionStrings["Connection"].ConnectionString));
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
            }
            return cmd;
        }
        public static DataTable ExecuteTable(string sql, params object[] args)
        {
            DataTable dt = new DataTable();
            using (NpgsqlCommand cmd = Command(sql, args))
            {
                // Fill opens the closed connection for the read and closes it again afterwards.
                new NpgsqlDataAdapter(cmd).Fill(dt);
            }
            return dt;
        }
        public static object ExecuteScalar(string sql, params object[] args)
        {
            using (NpgsqlCommand cmd = Command(sql, args))
            using (cmd.Connection)
            {
                // ExecuteScalar needs an open connection, and the outer using disposes it.
                cmd.Connection.Open();
                return cmd.ExecuteScalar();
            }
        }
        public static int ExecuteSql(string sql, params object[] args)
        {
            using (NpgsqlCommand cmd = Command(sql, args))
            using (cmd.Connection)
            {
                cmd.Connection.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 查询结果的第一行填入新的实体（按属性名对应列名），无记录时返回空实体
        /// </summary>
        public static T GetModel<T>(string sql, params object[] args) where T : new()
        {
            T model = new T();
            DataTable dt = ExecuteTable(sql, args);
            // With no rows, the new T is returned as constructed, so callers get default values,
            // never null.
            if (dt.Rows.Count > 0)
            {
                foreach (PropertyInfo p in typeof(T).GetProperties())
                {
                    // DataTable column lookups ignore case, so lowercase PostgreSQL column names
                    // still match properties; a NULL column keeps the property's initial value,
                    // such as an empty string.
                    if (dt.Columns.Contains(p.Name) && dt.Rows[0][p.Name] != DBNull.Value)
                    {
                        // No conversion is done, so the column's runtime type must already fit the
                        // property, for example an integer column for an int property.
                        p.SetValue(model, dt.Rows[0][p.Name], null);
                    }
                }
            }
            return model;
        }
        /// <summary>
        /// 插入实体的整行（主键 key 由数据库生成）
        /// </summary>
        public static int Insert(string table, string key, object model)
        {
            PropertyInfo[] ps = Fields(key, model);
            // Column names and placeholders come from the same array, so column i always pairs
            // with @pi; for M_GmSql the three non-key properties take @p0 to @p2.
            return ExecuteSql("insert into " + table + " (" + string.Join(",", ps.Select(p => p.Name)) + ") values (" + string.Join(",", ps.Select((p, i) => "@p" + i)) + ")", Values(ps, model));
        }
        /// <summary>
        /// 按主键 key 更新实体的整行
        /// </summary>
        public static int Update(string table, string key, object model)
        {
            PropertyInfo[] ps = Fields(key, model);
            // The key value is appended last, so its placeholder index equals ps.Length; for
            // M_PayPlat the three set columns use @p0 to @p2 and PayPlatID uses @p3.
            object[] values = Values(ps, model).Concat(new[] { model.GetType().GetProperty(key).GetValue(model, null) }).ToArray();
            return ExecuteSql("update " + table + " set " + string.Join(",", ps.Select((p, i) => p.Name + "=@p" + i)) + " where " + key + "=@p" + ps.Length, values);
        }
        private static PropertyInfo[] Fields(string key, object model)
        {
            // The key is compared by exact, case-sensitive name, as GetProperty(key) is too.
            return model.GetType().GetProperties().Where(p => p.Name != key).ToArray();
        }
        private static object[] Values(PropertyInfo[] ps, object model)
        {
            return ps.Select(p => p.GetValue(model, null)).ToArray();
        }
    }
}
