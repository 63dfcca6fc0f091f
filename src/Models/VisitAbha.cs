using Microsoft.Data.SqlClient;

namespace WebApplication1.Models
{
    /// <summary>
    /// The visit's ABHA number and address on a prescription page, for its care-context link.
    /// </summary>
    public static class VisitAbha
    {
        public static void Fill(IConfiguration configuration, Priscription visit)
        {
            using (SqlConnection con = new SqlConnection(configuration.GetConnectionString("DatabaseConnection")))
            {
                con.Open();
                SqlCommand cmd = new SqlCommand("select abhanumber, abhaaddress from tblreception_detail where rep_detailid=@rep_detailid", con);
                cmd.Parameters.AddWithValue("@rep_detailid", visit.Patietnautoid);
                SqlDataReader rdr = cmd.ExecuteReader();
                if (rdr.Read())
                {
                    visit.ABHANumber = rdr["abhanumber"].ToString();
                    visit.PreferredAbhaAddress = rdr["abhaaddress"].ToString();
                }
            }
        }
    }
}
