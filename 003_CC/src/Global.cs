/*
 * Process-wide static state shared by the window and settings code.
 */
namespace CC
{
	public class Global
	{
		public static RWReg RW_REG;

		public static language MultiLang;

		public static int Flexikey_LED_Language;
		
		public Global()
		{
		}
	}
}
