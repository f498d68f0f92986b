/*
 * Data-access contract that both controllers receive by injection; StudentRepository implements
 * it. In that implementation, lookups return null when nothing matches and list methods return
 * every row.
 */
using System.Collections.Generic;
using Transportation_System.Models;


namespace Transportation_System.Models
{
    public interface Interface
    {

        void Save(signup su);

        void FormSave(student st);

        void SaveReviews(review rv);

        void delete_review(int id);

        List<student> show_data();

        List<review> show_review();


        void delete_stdnt(int id);


        student studentDetail(int id);

        admin AdminLogin(admin obj);

        signup UserLogin(signup obj);

        student checkstatus(student obj);

    }
}
