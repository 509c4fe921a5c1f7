// Plain stand-in for the pricing SDK's purchase type; only its payment wall slot type is named by the game.
namespace ScientificRevenuePlugin
{
    public class ScientificRevenuePurchase
    {
        /// <summary>
        /// One slot of a payment wall that the pricing SDK fills for a user.
        /// </summary>
        public class PaymentWallSlot
        {
        }
    }
}
