/*
 * Stub back end whose Initialize always reports Cancelled; its static CurrentUserId always returns
 * 0.
 */
namespace ZALVETIA.UserHandling
{
    public class PS4User : AUserHandlingImplementation
    {
        public static int CurrentUserId { get { return 0; } }

        public override void Initialize(Response_User response)
        {
            response.Result = Essentials.CallResult.Cancelled;
        }
    }
}
