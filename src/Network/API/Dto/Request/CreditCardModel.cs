/*
 * Carries card-payment input: cardholder names, login, card number, expiry, security code and
 * product id, which can be set one by one or all at once through the full constructor.
 */
namespace Network.API.Dto.Request
{
    public class CreditCardModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Login { get; set; }
        public string CardNumber { get; set; }
        public string ExpirationDate { get; set; }
        public string SecureCode { get; set; }
        public int ProductId { get; set; }

        /// <summary>
        /// The parameterless constructor leaves every string null and ProductId at 0, so object
        /// initializers or serializers can fill the fields afterwards.
        /// </summary>
        public CreditCardModel()
        {
        }

        public CreditCardModel(string firstName, string lastName, string login, string cardNumber, string expirationDate, string secureCode, int productId)
        {
            FirstName = firstName;
            LastName = lastName;
            Login = login;
            CardNumber = cardNumber;
            ExpirationDate = expirationDate;
            SecureCode = secureCode;
            ProductId = productId;
        }
    }
}
