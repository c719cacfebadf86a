using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using memcached_ctrler;
using Xunit;

public class TelnetTests
{
    private List<string> texts = new List<string>();

    private Telnet Open(string host, int port)
    {
        Telnet telnet = new Telnet(host, port);
        // The callback runs on Telnet's receiving thread, hence the lock shared with Received.
        telnet.OnReceiveData = text => { lock (texts) texts.Add(text); };
        telnet.Connect();
        return telnet;
    }

    private string WaitFor(string end)
    {
        // Polls up to 100 × 50 ms = 5 s and returns whatever arrived, even if end never came.
        for (int i = 0; i < 100 && !Received().Contains(end); i++) Thread.Sleep(50);
        return Received();
    }

    private string Received()
    {
        lock (texts) return string.Concat(texts);
    }

    [Fact]
    public void StoresAndReadsBackThroughMemcached()
    {
        Telnet telnet = Open("127.0.0.1", 11211);
        telnet.ExecCommand("set telnet_test 0 0 5");
        telnet.ExecCommand("hello");
        Assert.Contains("STORED", WaitFor("STORED"));
        telnet.ExecCommand("get telnet_test");
        Assert.Contains("VALUE telnet_test 0 5\r\nhello\r\nEND", WaitFor("END"));
        telnet.Close();
    }

    [Fact]
    public void RefusesOptionsAndEndsWhenServerCloses()
    {
        // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Telnet telnet = Open("localhost", ((IPEndPoint)listener.LocalEndpoint).Port);
        using (TcpClient server = listener.AcceptTcpClient())
        {
            NetworkStream stream = server.GetStream();
            // IAC DO 24, IAC WILL 1, a doubled IAC, then text
            byte[] sent = { 255, 253, 24, 255, 251, 1, 255, 255, (byte)'o', (byte)'k' };
            stream.Write(sent, 0, sent.Length);
            byte[] answer = new byte[6];
            // Read may return fewer bytes than asked, so the loop continues until all six arrive.
            for (int n = 0; n < 6; ) n += stream.Read(answer, n, 6 - n);
            // DO 24 is answered with WONT 24 and WILL 1 with DONT 1, so both options are refused.
            Assert.Equal(new byte[] { 255, 252, 24, 255, 254, 1 }, answer);
            // The doubled 255 comes through as a single U+00FF character, and no option bytes
            // appear in the text.
            Assert.Equal("\u00ffok", WaitFor("ok"));
        }
        listener.Stop();

        // Disposing the accepted client closes the server side, so IsConnected should turn false
        // within 5 s.
        for (int i = 0; i < 100 && telnet.IsConnected(); i++) Thread.Sleep(50);
        Assert.False(telnet.IsConnected());
        int count = texts.Count;
        // After the end no further callbacks arrive, and an empty string is never delivered.
        Thread.Sleep(300);
        Assert.Equal(count, texts.Count);
        Assert.DoesNotContain("", texts);
        telnet.Close();
    }
}
