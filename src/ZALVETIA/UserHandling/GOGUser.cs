/*
 * Placeholder user back end that cancels every Initialize call and reports Success for
 * Deinitialize straight away, leaving UserContext Uninitialized.
 */
namespace ZALVETIA.UserHandling
{
    public class GOGUser : AUserHandlingImplementation
    {
        public override void Initialize(Response_User response)
        {
            response.Result = Essentials.CallResult.Cancelled;
        }

        public override void Deinitialize(Essentials.Response response)
        {
            response.Result = Essentials.CallResult.Success;
        }
    }
}
