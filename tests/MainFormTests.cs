/*
 * Drives MainForm only through its named controls, against a memcached reachable at the seeded
 * address, and checks that replies reach the output box and that the connected host is saved.
 */
using System.Threading;
using System.Windows.Forms;
using memcached_ctrler;
using Xunit;

public class MainFormTests
{
    [Fact]
    public void ConnectsStoresReadsBackAndOffersServerNextTime()
    {
        ConfigTests.FreshConfig();
        MainForm form = new MainForm();
        form.Show();
        Control output = form.Controls["txtOutput"];
        Control command = form.Controls["txtCommand"];
        Assert.Equal("127.0.0.1", form.Controls["txtHost"].Text);

        // The host is changed from the seeded value so that the final check proves the saved host
        // came from this connect.
        form.Controls["txtHost"].Text = "localhost";
        ((Button)form.Controls["btnConnect"]).PerformClick();
        foreach (string line in new[] { "set form_test 0 0 5", "hello", "get form_test" })
        {
            command.Text = line;
            ((Button)form.Controls["btnSend"]).PerformClick();
            // An emptied command box shows that the send went through on a live connection.
            Assert.Equal("", command.Text);
        }
        // Replies are queued with BeginInvoke, so the message loop is pumped for up to 100 × 50 ms
        // = 5 s until "END" appears.
        for (int i = 0; i < 100 && !output.Text.Contains("END"); i++)
        {
            Application.DoEvents();
            Thread.Sleep(50);
        }
        Assert.Contains("STORED", output.Text);
        Assert.Contains("VALUE form_test 0 5\r\nhello", output.Text);
        // Closing runs OnFormClosed, which closes the connection.
        form.Close();

        Assert.Equal("localhost", new Config().getValue("host"));
    }
}
