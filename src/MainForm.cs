/*
 * Shows a window that connects to a memcached server over a Telnet connection, sends each typed
 * command and appends the replies to a read-only output box. Host and port are filled from Config
 * at start and written back only after a successful connect. The telnet field is the only
 * connection state: null means disconnected, and the Connect button either opens a connection or
 * closes the current one. Replies arrive on the receive thread and are queued onto the UI thread
 * before they touch the output box.
 */
using System;
using System.Windows.Forms;

namespace memcached_ctrler
{
    /// <summary>
    /// 主窗口: connects to the memcached server in the settings, sends the commands typed and
    /// shows the replies.
    /// </summary>
    public class MainForm : Form
    {
        private Config config;
        private Telnet telnet;

        private TextBox txtHost;
        private TextBox txtPort;
        private Button btnConnect;
        private TextBox txtOutput;
        private TextBox txtCommand;
        private Button btnSend;

        public MainForm()
        {
            InitializeComponent();
            this.config = new Config();
            this.txtHost.Text = this.config.getValue("host");
            this.txtPort.Text = this.config.getValue("port");
        }

        /// <summary>
        /// Control names are set so that code holding only the form can find controls through
        /// Controls["txtOutput"] and the like.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtHost = new TextBox();
            this.txtHost.Name = "txtHost";
            this.txtHost.SetBounds(12, 12, 200, 20);
            this.txtPort = new TextBox();
            this.txtPort.Name = "txtPort";
            this.txtPort.SetBounds(220, 12, 60, 20);
            this.btnConnect = new Button();
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Text = "Connect";
            this.btnConnect.SetBounds(288, 10, 90, 24);
            this.btnConnect.Click += new EventHandler(this.btnConnect_Click);
            this.txtOutput = new TextBox();
            this.txtOutput.Name = "txtOutput";
            this.txtOutput.Multiline = true;
            this.txtOutput.ReadOnly = true;
            this.txtOutput.ScrollBars = ScrollBars.Vertical;
            this.txtOutput.SetBounds(12, 42, 366, 280);
            this.txtCommand = new TextBox();
            this.txtCommand.Name = "txtCommand";
            this.txtCommand.SetBounds(12, 332, 268, 20);
            this.btnSend = new Button();
            this.btnSend.Name = "btnSend";
            this.btnSend.Text = "Send";
            this.btnSend.SetBounds(288, 330, 90, 24);
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            this.Controls.AddRange(new Control[] { this.txtHost, this.txtPort, this.btnConnect, this.txtOutput, this.txtCommand, this.btnSend });
            this.AcceptButton = this.btnSend;
            this.ClientSize = new System.Drawing.Size(390, 364);
            this.Text = "memcached ctrler";
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // A second click closes the connection even if the server has already dropped it,
            // because only null is checked here and not IsConnected.
            if (this.telnet != null)
            {
                this.telnet.Close();
                this.telnet = null;
                this.btnConnect.Text = "Connect";
                return;
            }
            try
            {
                // int.Parse throws on a port such as "abc". The catch below shows the message, and
                // telnet stays null.
                Telnet t = new Telnet(this.txtHost.Text, int.Parse(this.txtPort.Text));
                t.OnReceiveData = new OnReceiveDataDelegate(this.OnReceiveData);
                t.Connect();
                // The field is assigned only after Connect returns, so a failed connect leaves the
                // form disconnected.
                this.telnet = t;
                this.btnConnect.Text = "Disconnect";

                // The server that answered is offered at the next start.
                this.config.setValue("host", this.txtHost.Text);
                this.config.setValue("port", this.txtPort.Text);
                // If saving throws, the connection is already kept and the button already reads
                // "Disconnect"; only the message is shown.
                this.config.save();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // Clicks while disconnected are ignored, and the typed command stays in the box.
            if (this.telnet != null && this.telnet.IsConnected())
            {
                this.telnet.ExecCommand(this.txtCommand.Text);
                this.txtCommand.Text = "";
                this.txtCommand.Focus();
            }
        }

        /// <summary>
        /// Called on the receive thread: the text is handed to the UI thread.
        /// </summary>
        private void OnReceiveData(string content)
        {
            // BeginInvoke queues the append without blocking the receive thread. AppendText fits
            // the delegate because it takes a string and returns nothing.
            this.BeginInvoke(new OnReceiveDataDelegate(this.txtOutput.AppendText), content);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (this.telnet != null)
            {
                // Closing here keeps a connection from outliving the window.
                this.telnet.Close();
            }
            base.OnFormClosed(e);
        }
    }
}
