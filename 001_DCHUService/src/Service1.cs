using System.ServiceProcess;

namespace DCHUService
{
	/// <summary>
	/// Windows service that runs the DCHU wait event loop
	/// </summary>
	public class Service1 : ServiceBase
	{
		private DCHU dchu;

		protected override void OnStart(string[] args)
		{
			dchu = new DCHU();
		}

		static void Main()
		{
			ServiceBase.Run(new Service1());
		}
	}
}
