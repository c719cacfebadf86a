/*
 * Reads every row of the config table in config.mdb, found in the application's startup folder,
 * into an in-memory name-to-content table when constructed. getValue and setValue work only on
 * that memory. save writes each entry back with an UPDATE, so a name that has no existing row
 * affects nothing and is not stored.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Data;
using System.Windows.Forms;

namespace memcached_ctrler
{
    public class Config
    {
        private Hashtable values = new Hashtable();

        private Access access;
        public Config()
        {
            String appPath = Application.StartupPath;
            Console.WriteLine(appPath);
            this.access=   new Access(appPath + "\\config.mdb");  
            
            System.Data.DataSet ds = this.access.select("select * from config");

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                 string name = ds.Tables[0].Rows[i]["name"].ToString();
                 string content = ds.Tables[0].Rows[i]["content"].ToString();
                 // If names repeat, the last row read wins.
                 this.values[name] = content;
            } 
        
        }

        public void setValue(String name,String value)
        {
            this.values[name] = value;
        }

        public String getValue(String name)
        {
            // Both a missing key and a stored null give "" instead of null.
            if (null == this.values[name])
            {
                return "";
            }

            return this.values[name].ToString();
        }

        public void save()
        {
            foreach (String key in this.values.Keys)
            { 
                // Content comes before name to match the placeholder order in the UPDATE, since
                // binding is positional.
                OleDbParameter[] paramss = new OleDbParameter[]{
                new OleDbParameter("@content",this.values[key]),
                new OleDbParameter("@name",key)
                    
                };
                this.access.update("update config set content=@content where name=@name",paramss);
            }
           
        }
    }
}
