using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using Amf;
using GameServerStub;
using Xunit;

// The client's AMFRequest (packet out, reply in) against the stand-in game server, on its own clock.
public class GameServerTests : IDisposable
{
    readonly GameServer server = new GameServer();
    readonly HttpClient http = new HttpClient();
    readonly string origin;
    DateTime now = new DateTime(2025, 3, 1, 12, 0, 0, DateTimeKind.Utc);

    public GameServerTests()
    {
        server.Clock = () => now;
        origin = server.Start();
    }

    public void Dispose()
    {
        server.Stop();
    }

    JsonElement InitGuest(string device)
    {
        string reply = http.GetStringAsync(origin + "/api/game/initMobi/device_id/" + device + "/hash/h/format/json").Result;
        JsonElement init = JsonDocument.Parse(reply).RootElement;
        var header = new Amf3Object();
        header["mobileId"] = init.GetProperty("userData").GetProperty("userId").GetString();
        header["password"] = "p";
        AMFRequest.addGlobalHeader("data", false, header);
        return init;
    }

    void Verify(string device, string packageId)
    {
        var form = new FormUrlEncodedContent(new Dictionary<string, string> {
            { "device_id", device }, { "hash", "h" }, { "order_id", "1" }, { "package_id", packageId },
            { "json_sig", "{}" }, { "signature", "s" }, { "format", "json" } });
        http.PostAsync(origin + "/api/game/verifyAndroidMobilePayments", form).Result.EnsureSuccessStatusCode();
    }

    // The reply's content on /onResult, null on a failed call.
    object Call(string target, params object[] args)
    {
        var list = new Amf3Array();
        list.DenseArray.AddRange(args);
        var request = new AMFRequest(target.Split('.')[0], target.Split('.')[1], list);
        object content = null;
        request.successHandler += data => content = ((AMFResponse)data).body.Content;
        HttpResponseMessage reply = http.PostAsync(origin + "/amf/gateway.php", new ByteArrayContent(request.parsePostData())).Result;
        request.parseResponse(reply.Content.ReadAsByteArrayAsync().Result, reply.IsSuccessStatusCode ? null : reply.StatusCode.ToString());
        return content;
    }

    static object Key(object array, string key)
    {
        return ((Amf3Array)array).AssociativeArray[key];
    }

    // A booster's field as loadBoosters answers it.
    int Booster(string name, string field)
    {
        foreach (Amf3Object booster in ((Amf3Array)Call("ItemsService.loadBoosters", new List<object>())).DenseArray)
            if ((string)booster["name"] == name) return (int)booster[field];
        throw new ArgumentException(name);
    }

    [Fact]
    public void SavedResultsStoreAndBoostersChangeTheProfile()
    {
        InitGuest("device-a");
        var user = (Amf3Object)Key(Call("InitService.initGame", new List<object>(), "en"), "userData");
        int coins = (int)user["coins"];
        int cash = (int)user["cash"];
        Assert.Equal(1, (int)user["maxLevel"]);

        Assert.Equal(coins + 30, (int)Key(Call("UserService.saveUserData", 1, 1500, 2, true, 30, 0, 0), "coins"));
        Call("UserService.saveUserData", 1, 900, 3, true, 0, 0, 0);
        Call("UserService.saveUserData", 2, 5000, 3, false, 0, 0, 0);
        user = (Amf3Object)Key(Call("InitService.getProfile", new List<object>()), "userData");
        Assert.Equal(2, (int)user["maxLevel"]);
        Assert.Equal("1500-3", user["highScores"]);
        Assert.Equal(coins + 30 - 100, (int)Key(Call("StoreService.addCoins", -100), "coins"));

        int boomerangs = Booster("boomerang", "quantity");
        Call("ItemsService.useItem", "boomerang");
        Assert.Equal(boomerangs - 1, Booster("boomerang", "quantity"));
        int price = Booster("extra_moves", "cashPrice");
        Assert.Equal(cash - price, (int)Key(Call("ItemsService.buyItem", "extra_moves"), "cash"));
        Call("StoreService.addCash", price - cash);
        Assert.Null(Call("ItemsService.buyItem", "extra_moves"));
    }

    [Fact]
    public void LivesRegenerateOnTheServerClockAndPaymentsCreditTheirPackage()
    {
        InitGuest("device-b");
        var lives = (Amf3Array)Key(Call("LivesService.removeLife", new List<object>()), "lives");
        Assert.Equal(4, (int)Key(lives, "lives"));
        Assert.Equal(1800, (int)Key(lives, "lifeTimeLeft"));
        now = now.AddSeconds(1799);
        Assert.Equal(1, (int)Key(Call("LivesService.getLives", new List<object>()), "lifeTimeLeft"));
        now = now.AddSeconds(1);
        Assert.Equal(5, (int)Key(Call("LivesService.getLives", new List<object>()), "lives"));

        Verify("device-b", "12");
        Assert.Equal(86400, (int)Key(Call("LivesService.getLives", new List<object>()), "freeLives"));
        Assert.Equal(5, (int)Key(Key(Call("LivesService.removeLife", new List<object>()), "lives"), "lives"));
        Verify("device-b", "13");
        Assert.Equal(6, (int)Key(Call("LivesService.getLives", new List<object>()), "lives"));
        int coins = (int)((Amf3Object)Key(Call("InitService.getProfile", new List<object>()), "userData"))["coins"];
        Verify("device-b", "3");
        Assert.Equal(coins + 6000, (int)((Amf3Object)Key(Call("InitService.getProfile", new List<object>()), "userData"))["coins"]);

        now = now.AddDays(1);
        JsonElement bonus = InitGuest("device-b").GetProperty("dailyBonus");
        Assert.Equal(1, bonus.GetProperty("isBonus").GetInt32());
        Assert.Equal(2, bonus.GetProperty("consecutive").GetInt32());
    }
}
