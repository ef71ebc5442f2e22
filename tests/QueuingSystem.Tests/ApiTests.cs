using System.Collections;
using QueuingSystemSDK;
using Xunit;

namespace QueuingSystem.Tests
{
    public class ApiTests
    {
        [Fact]
        public void OfferTicketRejectsBookingOrigin()
        {
            var api = new OfferTicketForApi();
            var response = api.CheckInParam(new Hashtable { { "unit_code", "U1" }, { "tktOrigin_identify", "3" } });
            Assert.NotEqual(0, response.success);
            Assert.Contains("tktOrigin_identify", response.message);
        }
    }
}
