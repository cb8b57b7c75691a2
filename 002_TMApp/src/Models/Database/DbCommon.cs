/*
 * Holds the data source and password that DbConnection uses to open databases.
 */
namespace TMApp.Models.Database
{
	internal class DbCommon : IDbCommon
	{
		public string UserId { get; set; }
		public string Passwd { set; get; }
		public string DataSource { get; set; }
	}
}
