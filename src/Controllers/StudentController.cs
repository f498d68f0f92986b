/*
 * Runs the student side: sign-up, login, the transport form, reviews and a status lookup.
 * StudentLogin checks the posted username and password through the repository and stores the
 * posted signup in Session["user"]. Create, StudentUI, review, reviews and Status only test that
 * key for null; without it they show the Sigin view or redirect to the Sigin action. Writes and
 * lookups go through the injected Interface. The controller's own Database1Entities6 serves only
 * CheckUserName and is disposed with the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Transportation_System.Models;

namespace Transportation_System.Controllers
{
    public class StudentController : Controller
    {
        private Transportation_System.Models.Interface repo;

        private Transportation_System.Models.Database1Entities6 db = new Transportation_System.Models.Database1Entities6();

        /// <summary>
        /// Like AdminController, this needs a dependency resolver that can supply an Interface.
        /// </summary>
        public StudentController(Models.Interface repository)
        {
            repo = repository;
        }
        //
        // GET: /Student/Create

        public ActionResult Create()
        {
            if (Session["user"] != null)
            {

                return View();
            }
            else
            {
                return View("Sigin");
            }
        }

        [HttpPost]
        public ActionResult Create(Transportation_System.Models.student student)
        {
            // Validation runs before the session check, so an invalid form is shown again with its
            // errors even to a visitor who is not signed in.
            if (ModelState.IsValid)
            {

                if (Session["user"] != null)
                {

                    repo.FormSave(student);

                    return RedirectToAction("StudentUI");
                }
                else
                {
                    return View("Sigin");
                }

            }

            return View(student);

        }


        /// <summary>
        /// This is the target of the Remote attribute on signup.Username. It loads every signup row
        /// and compares in memory with string.Equals, which is ordinal and case-sensitive. It
        /// returns false when the name exists and true when it is free.
        /// </summary>
        public JsonResult CheckUserName()
        {
            string _user = Request["Username"];
            List<signup> UserDetail = db.signups.ToList();

            foreach (var item in UserDetail)
            {

                if (item.Username.Equals(_user))
                {
                    return Json(false, JsonRequestBehavior.AllowGet);
                }
            }
            return Json(true, JsonRequestBehavior.AllowGet);
        }

        public ActionResult sigin()
        {
            return View();
        }

        public ActionResult Signup()
        {
            return View();
        }

        public ActionResult StudentUI()
        {
            if (Session["user"] != null)
            {
                return View();
            }
            else
            {
                return View("Sigin");
            }
        }

        public ActionResult review()
        {
            if (Session["user"] != null)
            {
                return View();
            }
            else
            {
                return View("Sigin");
            }
        }

        [HttpPost]
        public ActionResult SignupAction(Transportation_System.Models.signup obj)
        {
            // ModelState is not checked here, and Session["user"] is not set, so the redirect to
            // StudentUI shows the Sigin view until StudentLogin succeeds.
            repo.Save(obj);

            return RedirectToAction("../Student/StudentUI");
        }


        [HttpPost]
        public ActionResult StudentLogin(Transportation_System.Models.signup obj)
        {
            signup ans = repo.UserLogin(obj);
            if (ans != null)
            {

                Session["user"] = obj;

                return RedirectToAction("../Student/StudentUI");
            }
            else
            {
                return RedirectToAction("../Student/Sigin");
            }
        }



        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Binds a review from the request on any HTTP method; the repository replaces reviewee
        /// before saving.
        /// </summary>
        public ActionResult reviews(Transportation_System.Models.review rv)
        {
            if (Session["user"] != null)
            {
                repo.SaveReviews(rv);
                return View("StudentUI");
            }
            else
                return View("Sigin");
        }
        public ActionResult logout()
        {
            Session.Abandon();
            return RedirectToAction("../Home/Index");

        }

        /// <summary>
        /// Unlike the other gated actions, this one redirects to the Sigin action instead of
        /// rendering that view.
        /// </summary>
        public ActionResult Status()
        {
            if (Session["user"] != null)
            {
                return View();
            }
            else
            {
                return RedirectToAction("Sigin");
            }
        }
        /// <summary>
        /// There is no session check here. Any request whose Cnic and Email both match a student
        /// row gets the Yesstatus view; no match gives Nostatus.
        /// </summary>
        public ActionResult statuscheck(Transportation_System.Models.student obj)
        {
            student ans = repo.checkstatus(obj);
            if (ans != null)
            {
                return View("Yesstatus");
            }
            else
            {
                return View("Nostatus");
            }
        }
    }
}
