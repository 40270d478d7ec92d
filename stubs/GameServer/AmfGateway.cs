// Stands in for the game's server (a game's server is not rebuilt): the AMF remoting gateway. It reads
// the request packet with the game's own AMF classes, finds the player by the "data" header, runs each
// "Service.method" body against that player's state and answers "<responseURI>/onResult" with an AMF3
// value, or "/onStatus" when the call fails.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Amf;

namespace GameServerStub
{
	public partial class GameServer
	{
		byte[] Gateway(byte[] packet)
		{
			var reader = new AmfReader(new MemoryStream(packet));
			reader.ReadUInt16(); // version
			Amf3Object header = null;
			for (int n = reader.ReadUInt16(); n > 0; n--)
			{
				string name = reader.ReadUtf();
				reader.ReadBoolean();
				reader.ReadUInt32(); // length, may be unknown
				object value = Unwrap(reader.ReadValue());
				if (name == "data") header = value as Amf3Object;
			}

			var output = new MemoryStream();
			var writer = new AmfWriter(output);
			writer.WriteUInt16(3);
			writer.WriteUInt16(0);
			int bodies = reader.ReadUInt16();
			writer.WriteUInt16((ushort)bodies);
			for (; bodies > 0; bodies--)
			{
				string target = reader.ReadUtf();
				string responseUri = reader.ReadUtf();
				reader.ReadUInt32();
				// Arguments come as an AMF3 array whose dense part is the list, or as an AMF0 strict array.
				object args = Unwrap(reader.ReadValue());
				IList list = args is Amf3Array ? ((Amf3Array)args).DenseArray : (IList)args ?? new List<object>();

				object result;
				string replyTarget = responseUri + "/onResult";
				try
				{
					lock (sync)
					{
						result = Call(Identify(header), target, list.Cast<object>().Select(Unwrap).ToList(), Clock());
						SaveState();
					}
				}
				catch (Exception e)
				{
					var status = new Amf3Object();
					status["level"] = "error";
					status["code"] = "Server.Call.Failed";
					status["description"] = target + ": " + e.Message;
					result = status;
					replyTarget = responseUri + "/onStatus";
				}
				writer.WriteUtf(replyTarget);
				writer.WriteUtf("null");
				var value = new MemoryStream();
				new AmfWriter(value).WriteValue(result); // the AMF3 switch, then the value
				writer.WriteUInt32((uint)value.Length);
				value.WriteTo(output);
			}
			return output.ToArray();
		}

		static object Unwrap(object value)
		{
			while (value is Amf3Wrapper) value = ((Amf3Wrapper)value).Content;
			return value;
		}

		/// <summary>The header holds fbId (Facebook player) or mobileId (a guest's server id).</summary>
		PlayerState Identify(Amf3Object header)
		{
			PlayerState player = null;
			string fbId = header == null ? null : header["fbId"] as string;
			string mobileId = header == null ? null : header["mobileId"] as string;
			if (!string.IsNullOrEmpty(fbId)) byFbId.TryGetValue(fbId, out player);
			else if (!string.IsNullOrEmpty(mobileId)) byUserId.TryGetValue(mobileId, out player);
			if (player == null) throw new ArgumentException("unknown player");
			return player;
		}

		/// <summary>
		/// Container types as the client casts them: userData and list items are objects; config,
		/// lives and every reply read through AssociativeArray are arrays.
		/// </summary>
		object Call(PlayerState player, string target, List<object> args, DateTime now)
		{
			switch (target)
			{
				case "InitService.initGame":
					return Map("userData", player.UserData(), "config", data.Config, "lives", player.LivesBlock(now),
						"areas", Dense(data.Areas), "levels", Dense(data.Levels), "boosters", BoosterList(player),
						"locale", new Amf3Array(), "friends", FriendList(player));
				case "InitService.getProfile":
					return Map("userData", player.UserData(), "lives", player.LivesBlock(now));

				case "UserService.saveUserData":
					player.SaveResult(Int(args, 0), Int(args, 1), Int(args, 2), (bool)args[3], Int(args, 4), Int(args, 5), data);
					return Map("coins", player.Coins, "cash", player.Cash);
				case "UserService.buyValue":
					return Map("userData", player.UserData());
				case "UserService.unlockArea":
					int areaId = Int(args, 0);
					if (!data.Areas.Any(a => (int)a["id"] == areaId)) throw new ArgumentException("no area " + areaId);
					player.Areas.Add(areaId);
					return Map("maps", player.Maps());

				case "LivesService.getLives":
					return player.LivesBlock(now); // flat
				case "LivesService.addLife":
					player.AddLife(now);
					return Map("lives", player.LivesBlock(now));
				case "LivesService.removeLife":
					player.RemoveLife(now);
					return Map("lives", player.LivesBlock(now));
				case "LivesService.refillLives":
					player.Refill();
					return Map("lives", player.LivesBlock(now));
				case "LivesService.addSlotAndRefill":
					player.AddSlotAndRefill();
					return Map("lives", player.LivesBlock(now));
				case "LivesService.addUnlimited":
					player.AddUnlimited(Int(args, 0), now);
					return Map("lives", player.LivesBlock(now));

				case "GiftsService.acceptGift":
					// label is "life" or a booster name; args[1] is the sender's Facebook id.
					string label = (string)args[0];
					if (label == "life") player.AddLife(now);
					else
					{
						data.Booster(label); // an unknown name fails the call
						player.Boosters[label] = Stock(player, label) + 1;
					}
					return new Amf3Array();

				case "ItemsService.loadBoosters":
					return BoosterList(player);
				case "ItemsService.useItem":
					string used = (string)args[0];
					data.Booster(used); // an unknown name fails the call
					player.Boosters[used] = Math.Max(0, Stock(player, used) - 1);
					return Map("quantity", player.Boosters[used]);
				case "ItemsService.buyItem":
					// Bought with cash and used at once, so the stock does not change.
					int price = data.Booster((string)args[0]).GetProperty("cashPrice").GetInt32();
					if (player.Cash < price) throw new InvalidOperationException("not enough cash");
					player.Cash -= price;
					return Map("coins", player.Coins, "cash", player.Cash);

				case "StoreService.addCoins":
					player.Coins += Int(args, 0);
					return Map("coins", player.Coins, "cash", player.Cash);
				case "StoreService.addCash":
					player.Cash += Int(args, 0);
					return Map("coins", player.Coins, "cash", player.Cash);
				case "StoreService.buyExtraCoins":
					player.Coins += data.PackageAmounts[Int(args, 0)];
					return Map("coins", player.Coins, "cash", player.Cash);
				case "StoreService.buyExtraCash":
					player.Cash += data.PackageAmounts[Int(args, 0)];
					return Map("coins", player.Coins, "cash", player.Cash);

				case "FriendsService.loadFriends":
					return FriendList(player);
				default:
					throw new ArgumentException("unknown call");
			}
		}

		static int Int(List<object> args, int index)
		{
			return Convert.ToInt32(args[index]);
		}

		static int Stock(PlayerState player, string booster)
		{
			int count;
			player.Boosters.TryGetValue(booster, out count);
			return count;
		}

		/// <summary>An array with only an associative part, from key/value pairs.</summary>
		static Amf3Array Map(params object[] pairs)
		{
			var map = new Amf3Array();
			for (int i = 0; i < pairs.Length; i += 2)
				map.Add((string)pairs[i], pairs[i + 1]);
			return map;
		}

		static Amf3Array Dense(IEnumerable<object> items)
		{
			var list = new Amf3Array();
			list.DenseArray.AddRange(items);
			return list;
		}

		/// <summary>Every booster, quantity being this player's stock.</summary>
		Amf3Array BoosterList(PlayerState player)
		{
			return Dense(data.Boosters.Select(b =>
			{
				var booster = new Amf3Object();
				string name = b.GetProperty("name").GetString();
				booster["id"] = b.GetProperty("id").GetInt32();
				booster["name"] = name;
				booster["coinsPrice"] = b.GetProperty("coinsPrice").GetInt32();
				booster["cashPrice"] = b.GetProperty("cashPrice").GetInt32();
				booster["level"] = b.GetProperty("level").GetInt32();
				booster["canBeGift"] = b.GetProperty("canBeGift").GetBoolean();
				booster["quantity"] = Stock(player, name);
				return booster;
			}));
		}

		/// <summary>
		/// The client sends nothing about its friends, so every other Facebook player the server
		/// knows is answered; the client keeps those in its Facebook friends list.
		/// </summary>
		Amf3Array FriendList(PlayerState player)
		{
			return Dense(byFbId.Values.Where(p => p != player).Select(p => p.FriendData()));
		}
	}
}
