/*
 * Gives the database helper for the fixed "center" tenant, fetched from DbHelperSQL on every read.
 */
namespace QueuingSystemSDK
{
    public class CenterDBEntity
    {
        private static string tenant_id = "center";
        public static DataBase CenterDBHelper
        {
            get { return DbHelperSQL.GetInstance(CenterDBEntity.tenant_id); }
        }
    }
}
