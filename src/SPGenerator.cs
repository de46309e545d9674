using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Caltatec.SPGenerator
{
/// <summary>
/// SPGenerator Factory Class
/// </summary>
    public class SPGenerator
    {
		private SPGenerator()
		{
            
		}

		private static SPGenerator instance = null;

		/// <summary>
		/// The double check with a lock creates the single instance at most once even when several
		/// threads ask for it at the same time.
		/// </summary>
		public static SPGenerator Instance
		{
			get
			{
				if(instance == null)
				{
					lock(syncRoot)
					{
						if(instance == null)
						{
							instance = new SPGenerator();
						}
					}
				}
				return instance;
			}
		}
		static object syncRoot = new object();

		/// <summary>
        /// Creates a concrete class based on the type param
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
		public IEngine Create(string type)
		{
			IEngine engine = null;
			
			switch (type)
			{
				case "SQLServer": 
					engine = new SqlEngine();
					break;
				case "Oracle": 
					engine = new OracleEngine();
					break;
				default:
					break;
			}
			return engine;
		}
	}
}
