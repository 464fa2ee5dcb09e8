namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// Text, Password and Phone are only checked for being filled in.
    /// </summary>
    public enum ValidationInputFieldType
    {
        Text,
        Password,
        Phone,
        Username,
        Email,
        ExpirationDate,
        UsernameOrEmail
    }
}
