namespace DARwinAdmin.Responses
{
    /// <summary>
    /// Success flag with an optional text; ChangePassword reads only the flag.
    /// </summary>
    public record MessageResponse(bool SuccessFlag, string? Message = null);
}
