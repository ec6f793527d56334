/*
 * Extends the shared response with the User an Initialize call produced.
 */
using ZALVETIA.Essentials;

namespace ZALVETIA.UserHandling
{
    public class Response_User : Response
    {
        public User User { get; set; }
    }
}
