/*
 * Calls the game's types directly, with no GameRun. Prices come from GameMainManager.GetCurPrice,
 * coin sums from UserInfoModel, and signed forms from NetworkUtils.GetParamSrc. The price tests
 * replace the static UserInfoModel.Instance, which GetCurPrice reads buy counts from, so they run
 * in the "Game state" collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LitJson;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using UnityEngine;
using Utils;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules the coin jobs rest on: fish prices grow with each buy, big coin values survive
    /// past decimal's range, and every request form is signed with the game's key.
    /// </summary>
    [Collection("Game state")]
    public class CoinRulesTests
    {
        /// <summary>
        /// Third case: 1.5E+30 × 1.07² = 1.5E+30 × 1.1449 = 1.71735E+30, which is written out in
        /// full digits.
        /// </summary>
        [Theory]
        [InlineData("100", 0, "100")]
        [InlineData("100", 2, "114")]      // GameMainManager's example: 100 x 1.07^2 = 114.49, trimmed
        [InlineData("1.5E+30", 2, "1717350000000000000000000000000")]
        public void PriceGrowsWithEachBuyAndIsTrimmed(string gold, int buys, string expected)
        {
            UserInfoModel.Instance = new UserInfoModel();
            // Buy counts are kept per fish level, so index 3 matches the fish's level 3.
            UserInfoModel.Instance.HistoryBuyCount[3] = buys;
            var manager = new GameObject().AddComponent<GameMainManager>();
            // The price goes through TryGetBigNumber, the same way a server reply would, so a
            // value written like "1.5E+30" is accepted.
            var fish = new FishModel { level = 3, price = JsonMapper.ToObject("{\"Gold\":\"" + gold + "\"}").TryGetBigNumber("Gold"), priceIncrease = 1.07f };

            Assert.Equal(expected, manager.GetCurPrice(fish).ToString());
        }

        [Fact]
        public void PriceStopsGrowingAfter400Buys()
        {
            UserInfoModel.Instance = new UserInfoModel();
            var manager = new GameObject().AddComponent<GameMainManager>();
            var fish = new FishModel { level = 1, price = 100, priceIncrease = 1.07f };

            UserInfoModel.Instance.HistoryBuyCount[1] = 399;
            string at399 = manager.GetCurPrice(fish).ToString();
            UserInfoModel.Instance.HistoryBuyCount[1] = 400;
            string at400 = manager.GetCurPrice(fish).ToString();
            UserInfoModel.Instance.HistoryBuyCount[1] = 500;

            // 399 and 400 buys give different prices, but 500 equals 400, so growth stops at the
            // 400th buy.
            Assert.NotEqual(at399, at400);
            Assert.Equal(at400, manager.GetCurPrice(fish).ToString());
        }

        [Theory]
        [InlineData("{\"coin\":\"7.9E+28\"}")]
        [InlineData("{\"coin\":7.9E+28}")]
        [InlineData("{\"coin\":\"79000000000000000000000000000\"}")]
        public void BigCoinValuesAddPastDecimalRange(string login)
        {
            var user = new UserInfoModel();
            string label = null;
            user.RefreshUserCoins = text => label = text;

            // The three inputs (scientific string, bare number and plain digits) must all parse to
            // the same 7.9E+28.
            user.SetCoins(JsonMapper.ToObject(login).TryGetBigNumber("coin"));
            user.AddCoins(JsonMapper.ToObject("{\"offlineEarning\":\"1.5E+28\"}").TryGetBigNumber("offlineEarning"));

            // 7.9E+28 + 1.5E+28 = 9.4E+28. That is above decimal's largest value of about
            // 7.92E+28, so it cannot be parsed back as decimal, and the label shortens it to
            // 94.00ae.
            Assert.Equal("94000000000000000000000000000", user.CurCoins.ToString());
            Assert.False(decimal.TryParse(user.CurCoins.ToString(), out _));
            Assert.Equal("94.00ae", label);
        }

        [Fact]
        public void EveryRequestFormIsSignedWithTheGameKey()
        {
            // The game's base64 private key is read, and only its modulus and public exponent are
            // kept to check the signatures.
            var key = (RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(Convert.FromBase64String(RSAUtils.pk));
            var publicHalf = new RsaKeyParameters(false, key.Modulus, key.PublicExponent);
            var forms = new[]
            {
                NetworkUtils.GetParamSrc(new Dictionary<string, string> { { "uid", "10086" }, { "nickname", "小鱼 a&b" }, { "Zeta", "1" }, { "fish_id", "3" } }),
                NetworkUtils.GetParamSrc("uid", "10086"),
                NetworkUtils.GetParamSrc(),
            };

            foreach (WWWForm form in forms)
            {
                // The form body is decoded as URL-encoded pairs, with '+' turned back into a
                // space, so the nickname's space and '&' come back as given.
                var fields = Encoding.UTF8.GetString(form.data).Split('&')
                    .Select(pair => pair.Split('='))
                    .ToDictionary(pair => Uri.UnescapeDataString(pair[0].Replace('+', ' ')), pair => Uri.UnescapeDataString(pair[1].Replace('+', ' ')));
                Assert.True(long.Parse(fields["timestamp"]) > 1700000000000L);

                // The signed text is every field but sign, ordered by ordinal key order, as
                // key=value joined with '&'. In that order "Zeta" comes before "fish_id", because
                // capital letters sort first.
                string signed = string.Join("&", fields.Where(f => f.Key != "sign").OrderBy(f => f.Key, StringComparer.Ordinal).Select(f => f.Key + "=" + f.Value));
                var verifier = SignerUtilities.GetSigner("SHA1withRSA");
                verifier.Init(false, publicHalf);
                byte[] data = Encoding.UTF8.GetBytes(signed);
                verifier.BlockUpdate(data, 0, data.Length);
                // The signed text is passed as the message, so a failure shows what was checked.
                Assert.True(verifier.VerifySignature(Convert.FromBase64String(fields["sign"])), signed);
            }
        }
    }
}
