/*
 * A single payment plan, Month, with an explicitly assigned value.
 */
namespace com.ultimate.pelmerex.tv
{
    public enum PaymentPlan
    {
        Month = 48
    }
}
