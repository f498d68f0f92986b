/*
 * Serves the admin area. The AdminLogin POST checks a name and password through the repository
 * and, on a match, puts the posted admin object in Session["admin"]. Every other admin action only
 * tests that key for null before listing or deleting student and review rows through the injected
 * Interface. Without the key, AdminUI redirects to the login action, while the other actions
 * render the login view directly. logout abandons the whole session.
 */
using System.Web;
using System.Web.Mvc;
using Transportation_System.Models;

namespace Transportation_System.Controllers
{
    public class AdminController : Controller
    {
        private Transportation_System.Models.Interface repo;


        /// <summary>
        /// The class has no parameterless constructor, so MVC can only create it if a dependency
        /// resolver can supply an Interface.
        /// </summary>
        public AdminController(Models.Interface repository)
        {
            repo = repository;
        }
        public ActionResult AdminUI()
        {
            if (Session["admin"] != null)
            {
                return View();
            }
            else
            {
                return RedirectToAction("AdminLogin");
            }
        }

        public ActionResult AdminLogin()
        {
            return View();
        }

        public ActionResult StudentData()
        {
            if (Session["admin"] != null)
            {
                ViewBag.Rows = repo.show_data();
                return View();
            }
            else
            {
                return View("AdminLogin");
            }

        }


        public ActionResult ReviewData()
        {
            if (Session["admin"] != null)
            {
                ViewBag.Rows = repo.show_review();
                return View();
            }
            else
            {
                return View("AdminLogin");
            }
        }


        /// <summary>
        /// A posted antiforgery token is required, and an id missing from the post binds to 0.
        /// After the delete, the AdminUI view is rendered rather than redirected to.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult DeleteReview(int id = 0)
        {
            if (Session["admin"] != null)
            {
                repo.delete_review(id);
                return View("AdminUI");
            }

            else
            {
                return View("AdminLogin");
            }
        }
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult DeleteStudent(int id = 0)
        {
            if (Session["admin"] != null)
            {
                repo.delete_stdnt(id);
                return View("AdminUI");
            }
            else
            {
                return View("AdminLogin");
            }
        }

        [HttpPost]
        public ActionResult AdminLogin(admin obj)
        {


            admin ans = repo.AdminLogin(obj);
            if (ans != null)
            {
                Session["admin"] = obj;
                return RedirectToAction("../Admin/AdminUI");
            }
            else
            {
                return RedirectToAction("../Admin/AdminLogin");
            }
        }


        public ActionResult logout()
        {
            // Abandon ends the whole session, so it also clears a Session["user"] set by
            // StudentController.
            Session.Abandon();
            return RedirectToAction("../Admin/AdminLogin");

        }
    }
}
