/*
 * Checks that Config reads host and port from a freshly built config.mdb, and that a saved change
 * survives a reread while an unknown key stays empty. Also checks that Access rejects blank paths.
 * FreshConfig is shared with MainFormTests so each test starts from the same settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using memcached_ctrler;
using Xunit;

// The tests share config.mdb in the test host's folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConfigTests
{
    /// <summary>
    /// Puts a config.mdb made from config.sql where Config looks for it.
    /// </summary>
    internal static void FreshConfig()
    {
        string db = Path.Combine(Application.StartupPath, "config.mdb");
        // File.Delete does nothing when the file is absent, so the first run works too.
        File.Delete(db);
        string sql = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.sql");
        // WaitForExit keeps Config from opening the database before the sqlite3 tool has finished
        // writing it.
        Process.Start("sqlite3", "\"" + db + "\" \".read '" + sql + "'\"").WaitForExit();
    }

    [Fact]
    public void ReadsSettingsAndSavesOnlyKnownKeys()
    {
        FreshConfig();
        Config config = new Config();
        Assert.Equal("127.0.0.1", config.getValue("host"));
        Assert.Equal("11211", config.getValue("port"));

        config.setValue("port", "11311");
        config.setValue("nokey", "x");
        config.save();

        Config reread = new Config();
        Assert.Equal("11311", reread.getValue("port"));
        Assert.Equal("127.0.0.1", reread.getValue("host"));
        // An absent key reads back as "", so setting "nokey" and then saving did not store it.
        Assert.Equal("", reread.getValue("nokey"));
    }

    [Fact]
    public void AccessRejectsBlankPath()
    {
        // Assert.Throws matches the exact type, so each case must throw Exception itself and not a
        // subclass.
        Assert.Throws<Exception>(() => new Access(null));
        Assert.Throws<Exception>(() => new Access(" "));
    }
}
