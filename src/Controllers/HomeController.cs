/*
 * Renders static information pages and answers a username availability check. CheckUserName reads
 * Username from the request and queries signups for an exact match. It returns JSON false when the
 * name is taken and true when it is free, which is the answer shape remote validation expects.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Transportation_System.Models;

namespace Transportation_System.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// Only CheckUserName uses this context.
        /// </summary>
        private Transportation_System.Models.Database1Entities6 db = new Transportation_System.Models.Database1Entities6();

        public ActionResult Index()
        {
            return View();
        }

        public ActionResult lroutes()
        {
            return View();
        }

        public ActionResult hroutes()
        {
            return View();
        }

        public ActionResult Investmnt()
        {
            return View();
        }

        public ActionResult Managmnt()
        {
            return View();
        }

        public ActionResult Plans()
        {
            return View();
        }

        public ActionResult Mission()
        {
            return View();
        }
        public ActionResult Directors()
        {
            return View();
        }
        public JsonResult CheckUserName()
        {
            string _user = Request["Username"];
            // The comparison is translated to SQL, so it runs in the database rather than over
            // rows loaded into memory.
            var data = db.signups.FirstOrDefault(x => x.Username == _user);

            if (data != null)
                return Json(false, JsonRequestBehavior.AllowGet);
            else
                return Json(true, JsonRequestBehavior.AllowGet);
        }

    }
}
