/*
 * Checks that the File.ashx handler answers a request by guid the same way as a request by numeric
 * ID. Each request runs the handler directly on an HttpContext built by hand, with an in-process
 * session that holds a UserSession guid.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using TalbeVia.CommonTypes.Utils;
using Xunit;

namespace TalbeVia.Tests.Web
{
    /// <summary>
    /// File.ashx takes a file either by its number (ID) or by the same identifier in guid form.
    /// </summary>
    public class FileHandlerTests
    {
        private static HttpResponse Request(string query)
        {
            var context = new HttpContext(new HttpRequest("File.ashx", "http://localhost/File.ashx", query), new HttpResponse(new StringWriter()));
            var items = new SessionStateItemCollection();
            items["UserSession"] = Guid.NewGuid();
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", items,
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            new TalbeVia.WebService.File().ProcessRequest(context);
            return context.Response;
        }

        [Fact]
        public void AGuidRequestIsServedAsTheRequestOfTheNumberItHolds()
        {
            var byId = Request("ID=42");
            // GuidHelper.GetGuid(42L) gives the guid form of id 42, so both requests name the same
            // file.
            var byGuid = Request("guid=" + GuidHelper.GetGuid(42L));

            // Only the status code and description are compared, so the test does not depend on a
            // file 42 existing.
            Assert.Equal(byId.StatusCode, byGuid.StatusCode);
            Assert.Equal(byId.StatusDescription, byGuid.StatusDescription);
        }
    }
}
