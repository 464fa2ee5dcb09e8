/*
 * A single payment gateway option, with an explicitly assigned number.
 */
namespace com.ultimate.pelmerex.tv
{
    public enum PaymentGateway
    {
        Stripe = 1
    }
}
