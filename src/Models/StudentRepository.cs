/*
 * Implements Interface over Database1Entities6. Every call opens a new context in a using block,
 * so no tracking state survives between calls. Save methods add an entity and commit; delete
 * methods load by key, remove the entity and commit. List methods load whole tables with ToList
 * before the context is disposed. Login and status checks match on two fields at once and yield
 * null when no row fits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Transportation_System.Models
{
    public class StudentRepository : Interface
    {
        public void Save(signup su)
        {
            using (Database1Entities6 db = new Database1Entities6())
            {
                db.signups.Add(su);
                db.SaveChanges();
            }
        }

        public void FormSave(student st)
        {
            using (Database1Entities6 db = new Database1Entities6())
            {
                db.students.Add(st);
                db.SaveChanges();
            }
        }

        public void SaveReviews(review rv)
        {
            using (Database1Entities6 db = new Database1Entities6())
            {
                // Replaces whatever reviewee was posted with a fixed value before the insert.
                rv.reviewee = "jd";

                db.reviews.Add(rv);
                db.SaveChanges();
            }
        }


        public void delete_review(int id)
        {
            using (Database1Entities6 db = new Database1Entities6())
            {

                // Find returns null for an unknown id, and Remove then throws, so the delete never
                // reaches SaveChanges.
                review rview = db.reviews.Find(id);
                db.reviews.Remove(rview);

                db.SaveChanges();
            }
        }

        public void delete_stdnt(int id)
        {
            using (Database1Entities6 db = new Database1Entities6())
            {

                student stdn = db.students.Find(id);
                db.students.Remove(stdn);

                db.SaveChanges();
            }
        }


        public List<student> show_data()
        {
            using (Database1Entities6 db = new Database1Entities6())
            {
                // ToList runs the query now; a lazy query returned instead would fail once the
                // context is disposed.
                return db.students.ToList();
            }
        }

        public List<review> show_review()
        {
            using (Database1Entities6 db = new Database1Entities6())
            {
                return db.reviews.ToList();
            }
        }


        public student studentDetail(int id)
        {
            using (Database1Entities6 db = new Database1Entities6())
            {

                return db.students.Find(id);
            }
        }
        public admin AdminLogin(admin obj)
        {
            using (Database1Entities6 db = new Database1Entities6())
            {
                var name = obj.Name;
                var pass = obj.Password;
                // Both fields must equal the stored values exactly, compared in SQL. For example,
                // a correct name with a wrong password returns null.
                return db.admins.FirstOrDefault(x => x.Name == name && x.Password == pass);

            }
        }

        public signup UserLogin(signup obj)
        {
            using (Database1Entities6 db = new Database1Entities6())
            {
                var name = obj.Username;
                var pass = obj.Password;
                return db.signups.FirstOrDefault(x => x.Username == name && x.Password == pass);

            }
        }
        public student checkstatus(student obj)
        {
            using (Database1Entities6 db = new Database1Entities6())
            {
                var cnic = obj.Cnic;
                var email = obj.Email;
                try
                {
                    // First throws when nothing matches. The catch turns that, and any other query
                    // failure, into null.
                    return db.students.First(x => x.Cnic == cnic && x.Email == email);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

    }
}
