/*
 * Wraps a Jet OLE DB database file for querying and updating. The constructor builds the
 * connection string from the file path once. Each call to select or update opens its own
 * connection and closes it in a finally block, even when the SQL fails, so no connection is kept
 * between calls.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace memcached_ctrler
{
    /// <summary>
    /// Access数据库帮助类
    /// </summary>
    public class Access
    {
        private string connectionString;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="file">access数据库文件</param>
        public Access(String file)
        {
            // Whitespace-only paths are rejected too, because the path is trimmed before the
            // check.
            if (file == null || file.Trim().Equals(""))
            {
                throw new Exception("必须提供access数据库文件路径");
            }
        
            //generate connection string
            connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file;
            
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns>dataset</returns>
        public DataSet select(String sql)
        {

            OleDbConnection conn = new OleDbConnection(connectionString);

            // Open runs before the try, so if it throws there is no open connection for the
            // finally block to close.
            conn.Open();

            try
            {

                OleDbDataAdapter odda = new OleDbDataAdapter(sql, conn);

                DataSet ds = new DataSet();

                // The result table is named "ds", so callers can read it as Tables[0] or
                // Tables["ds"].
                odda.Fill(ds, "ds");

                return ds;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// 执行update操作，支持参数化语句
        /// </summary>
        /// <param name="sql">参数化SQL语句</param>
        /// <param name="paramss">参数</param>
        /// <returns>影响记录数</returns>
        public int update(String sql, OleDbParameter[] paramss)
        {
            OleDbConnection conn = new OleDbConnection(connectionString);
            conn.Open();
            try
            {
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                // A null array runs the SQL without parameters.
                if (paramss != null)
                {
                    foreach (OleDbParameter param in paramss)
                    {
                        // OLE DB binds text-command parameters by position, not by name, so the
                        // array order must match the order of the placeholders in the SQL.
                        cmd.Parameters.Add(param);
                    }
                }
                // An UPDATE that matches no row returns 0 rather than throwing.
                return cmd.ExecuteNonQuery();

            }
            finally
            {
                conn.Close();
            }
        }
    }
}
