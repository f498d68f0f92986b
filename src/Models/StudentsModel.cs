/*
 * Entity classes for the admin, review, signup and student tables, also used as MVC form models.
 * Required attributes feed ModelState. Of the shown actions, only StudentController's Create POST
 * checks ModelState before saving.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace Transportation_System.Models
{
    public class admin
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
    }

    public class review
    {
        public int Id { get; set; }
        [Required(ErrorMessage = "This Field is required")]
        public string review1 { get; set; }
        /// <summary>
        /// reviewee is required here, yet SaveReviews sets it itself before saving.
        /// </summary>
        [Required(ErrorMessage = "This Field is required")]
        public string reviewee { get; set; }
    }

    public class signup
    {
        public int Id { get; set; }
        [Required(ErrorMessage = "This Field is required")]
        [Remote("CheckUserName", "Student")]
        public string Username { get; set; }
        [Required(ErrorMessage = "This Field is required")]
        public string Password { get; set; }
        [Required(ErrorMessage = "This Field is required")]
        public string Email { get; set; }
        [Required(ErrorMessage = "This Field is required")]
        public string Cnic { get; set; }
    }




    public class student
    {
        public int Id { get; set; }
        [Required(ErrorMessage = "This Field is required")]
        public string Name { get; set; }
        [Required(ErrorMessage = "This Field is required")]
        public string Father_Name { get; set; }
        /// <summary>
        /// checkstatus matches on Cnic together with Email.
        /// </summary>
        [Required(ErrorMessage = "This Field is required")]
        public string Cnic { get; set; }
        [Required(ErrorMessage = "This Field is required")]
        public string Phone_num { get; set; }
        [Required(ErrorMessage = "This Field is required")]
        public string Institution { get; set; }
        /// <summary>
        /// Session_start and Session_end are plain strings, so no date format is enforced.
        /// </summary>
        [Required(ErrorMessage = "This Field is required")]
        public string Session_start { get; set; }
        [Required(ErrorMessage = "This Field is required")]
        public string Session_end { get; set; }
        [Required(ErrorMessage = "This Field is required")]
        public string Roll_num { get; set; }
        [Required(ErrorMessage = "This Field is required")]
        public string Card_type { get; set; }

        [Required(ErrorMessage = "This Field is required")]
        public string Email { get; set; }
    }

}
