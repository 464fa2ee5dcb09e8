using System;
using com.ultimate.pelmerex.tv;
using Network.API;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The backend stand-in answers every paid thing unpaid, even for anna whose products hold 48;
    /// only a test switches it to paid.
    /// </summary>
    public class UnpaidTests
    {
        [Theory]
        [InlineData("get_products")]
        [InlineData("mypos")]
        [InlineData("coupon")]
        [InlineData("check-access")]
        public void PaidThingsAnswerUnpaidUntilATestPays(string what)
        {
            using var world = new World().SignedIn();
            Assert.False(Granted(world, what));
            world.Server.Paid = true;
            Assert.True(Granted(world, what));
        }

        /// <summary>Asks through the app's API classes and reads the answer as the app does.</summary>
        private static bool Granted(World world, string what)
        {
            bool? granted = null;
            PelmerexAirAPI.PelmerexApiError airError = (code, message, args) => throw new InvalidOperationException(message);
            PelmerexAPI.PelmerexApiError error = (code, message) => throw new InvalidOperationException(message);
            switch (what)
            {
                case "get_products":
                    PelmerexAirAPI.GetProducts("anna", "anna123", (data, args) => granted = Array.IndexOf(data.Message.Split(','), "48") > -1, airError);
                    break;
                case "mypos":
                    PelmerexAirAPI.ChargeCreditCardByEmail("anna", "Anna", "Keller", (int) PaymentGateway.Stripe, (int) PackageType.EuroAirSubcription,
                        (data, args) => granted = Convert.ToBoolean(data.Status) && data.StripeError == null, airError);
                    break;
                case "coupon":
                    PelmerexAPI.VerifyCouponRequest("SPRING30", 48, data => granted = data.IsValid && data.ErrorMessage == null, error);
                    break;
                default:
                    PelmerexAPI.VerifyVodAccess(data => granted = data.IsValid, error);
                    break;
            }
            world.Until(() => granted != null, 5, what);
            return granted.Value;
        }
    }
}
