/*
 * Stub back end whose Initialize always reports Cancelled, so UserContext never initializes with
 * it.
 */
namespace ZALVETIA.UserHandling
{
    public class EpicUser : AUserHandlingImplementation
    {
        public override void Initialize(Response_User response)
        {
            response.Result = Essentials.CallResult.Cancelled;
        }
    }
}
