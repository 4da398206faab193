// Replacement for the outside challan verification server (challanverify.example), which cannot
// be reached from here. It listens on a loopback port; the application reaches it as its HTTP
// proxy. It decodes the query the application sends (the reverse of Verification.EncryptRCIInfo),
// checks the customer, TAN, financial year and challan against its data file of deposited
// challans, and answers as the real server does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public class ChallanVerifyServer
{
    private readonly TcpListener _listener;
    private readonly string _dataFile;

    public ChallanVerifyServer(int port, string dataFile)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _dataFile = dataFile;
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8091;
        string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "challans.txt");
        new ChallanVerifyServer(port, dataFile).Start();
        Console.WriteLine("Challan verification server replacement on 127.0.0.1:" + port + ", data " + dataFile);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        _listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }
            catch (SocketException)
            {
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        _listener.Stop();
    }

    private void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] requestLine = (reader.ReadLine() ?? string.Empty).Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            string target = requestLine.Length > 1 ? requestLine[1] : string.Empty;
            string path = target.Split('?')[0];
            string status = "200 OK";
            string body = string.Empty;
            if (path.EndsWith("/api/verifychallan001.php"))
            {
                body = Answer(target.Contains("?") ? target.Substring(target.IndexOf('?') + 1) : string.Empty);
            }
            else if (!path.EndsWith("/"))
            {
                status = "404 Not Found";
            }
            byte[] content = Encoding.UTF8.GetBytes(body);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            if (requestLine[0] != "HEAD")
            {
                stream.Write(content, 0, content.Length);
            }
        }
    }

    /// <summary>
    /// The answer to a verification query.
    /// </summary>
    public string Answer(string query)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        foreach (string pair in query.Split('&').Where(item => item.Contains("=")))
        {
            string value = Decode(Uri.UnescapeDataString(pair.Substring(pair.IndexOf('=') + 1)));
            if (value == null)
            {
                return "INVALIDINPUT";
            }
            values[pair.Substring(0, pair.IndexOf('='))] = value;
        }
        string[] names = { "dflk348s", "fkrsklj4", "kfow84jw", "eisl582d", "tk2958fj", "hkwot39d", "nvfi3m3a" };
        if (names.Any(name => !values.ContainsKey(name)))
        {
            return "INVALIDINPUT";
        }
        string tan = values["dflk348s"].ToUpperInvariant(), year = values["fkrsklj4"], date = values["kfow84jw"], challanNo = values["eisl582d"], bsrCode = values["tk2958fj"];
        List<string[]> lines = File.ReadAllLines(_dataFile).Where(line => !line.StartsWith("#")).Select(line => line.Split('|')).ToList();
        if (!lines.Any(line => line[0] == "CUSTOMER" && line[1] == values["nvfi3m3a"]))
        {
            return "INVALIDCUSTOMERID";
        }
        if (!Regex.IsMatch(tan, "^[A-Z]{4}[0-9]{5}[A-Z]$"))
        {
            return "INVALIDTAN";
        }
        int financialYear;
        if (!int.TryParse(year, out financialYear) || year.Length != 4 || financialYear < 2004 || financialYear > DateTime.Today.Year)
        {
            return "INVALIDFY";
        }
        List<string[]> challans = lines.Where(line => line[0] == "CHALLAN" && line[1] == tan && line[2] == year).ToList();
        if (challans.Count == 0)
        {
            return "NOCHALLANS";
        }
        string[] challan = challans.FirstOrDefault(line => line[3] == bsrCode && line[4] == date && line[5] == challanNo);
        if (challan == null)
        {
            return "INVALIDCIN";
        }
        decimal amount;
        bool isAmountSame = decimal.TryParse(values["hkwot39d"], NumberStyles.Number, CultureInfo.InvariantCulture, out amount)
            && amount == decimal.Parse(challan[6], CultureInfo.InvariantCulture);
        return (isAmountSame ? "VALIDCHALLAN^" : "INVALIDAMOUNT^") + string.Join("%", challan[6], challan[3], challan[4], challan[7], challan[8], challan[9], challan[10], challan[11]);
    }

    /// <summary>
    /// Reverses Verification.EncryptRCIInfo: URL-safe base 64 of the reversed UTF-8 bytes.
    /// </summary>
    private static string Decode(string value)
    {
        try
        {
            byte[] bytes = Convert.FromBase64String(value.Replace('-', '+').Replace('_', '/') + new string('=', (4 - value.Length % 4) % 4));
            Array.Reverse(bytes);
            return Encoding.UTF8.GetString(bytes);
        }
        catch (FormatException)
        {
            return null;
        }
    }
}
