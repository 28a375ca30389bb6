using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class BridgeTests
{
    [Theory]
    [InlineData("good-signature", true)]
    [InlineData("forged-signature", false)]
    public void VerifyPlayReceiptFollowsTheServersAnswer(string signature, bool valid)
    {
        Engine.Reset();
        FPluginRelay.Init();

        // the game's server, on this machine: valid only for the good signature
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        string postedPath = null;
        Task serve = Task.Run(() =>
        {
            HttpListenerContext context = server.GetContext();
            postedPath = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            bool good = body.Contains("signature=good-signature") && body.Contains("purchaseData=" + Uri.EscapeDataString("{\"productId\":\"coins_small\"}"));
            byte[] answer = Encoding.UTF8.GetBytes(good ? "{\"Valid\": true, \"StoreID\": \"coins_small\", \"IsRestore\": false}" : "{\"Valid\": false}");
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        });

        FComboServer.RootURL = "http://127.0.0.1:" + port;
        string verifiedID = null;
        bool failed = false;
        FComboServer.VerifyPlayReceipt("{\"productId\":\"coins_small\"}", signature, (storeID, isRestore) => verifiedID = storeID, () => failed = true);
        for (int i = 0; i < 1000 && verifiedID == null && !failed; i++)
        {
            Engine.Step();
            Thread.Sleep(5);
        }
        serve.Wait(1000);
        server.Stop();

        Assert.Equal("POST /VerifyPlayReceipt", postedPath);
        Assert.Equal(valid ? "coins_small" : null, verifiedID);
        Assert.Equal(!valid, failed);
    }

    [Fact]
    public void NewsSentToTheRelayFillsTheNewsItems()
    {
        Engine.Reset();
        FPluginRelay.Init();
        FNewsManager.ClearViewedItems();
        string json = "{\"News\": [" +
            "{\"Usage\": \"news\", \"id\": \"41\", \"Title\": \"New floors!\", \"Text\": \"Two new floors\", \"Popup\": \"1\"}," +
            "{\"Usage\": \"news2\", \"id\": \"42\", \"Title\": \"Frank is back\", \"Text\": \"More coins\", \"Link\": \"http://127.0.0.1/news\"}]}";

        GameObject.Find("FPluginRelay").SendMessage("NewsUpdated", json);

        Assert.Equal(new[] { "New floors!", "Frank is back" }, FNewsManager.NewsItems.ConvertAll(item => item.Title));
        Assert.Equal(2, FNewsManager.NewCount);
        Assert.True(FNewsManager.NewPopup);
        Assert.True(FNewsManager.GetItem("42").HasMoreInfo);
    }

    [Fact]
    public void ADownloadFromTheWebTellsItsURL()
    {
        Engine.Reset();
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);   // a port nobody answers on: the download fails
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/ads/house_ad.png";
        probe.Stop();

        FDownloadEntry entry = FDownloadManager.DownloadURL(url, false, false, -1);

        Assert.Equal(url, entry.URL);
    }
}
