using System;
using System.Collections.ObjectModel;
using System.Management.Automation;using System.Management.Automation.Runspaces;
namespace RemoveAPP
{
    class Program
    {
        static void Main(string[] args)
        {
	
            Console.WriteLine("Uninstall Control center 3.0 ALL APP");
            using (PowerShell PowerShellInstance = PowerShell.Create())
            {

                // use "AddScript" to add the contents of a script file to the end of the execution pipeline.
                // use "AddCommand" to add individual commands/cmdlets to the end of the execution pipeline.
                PowerShellInstance.AddScript("get-appxpackage GARNELIA* | Remove-AppxPackage");
                PowerShellInstance.AddScript("Get-Appxprovisionedpackage -online | where-object {$_.packagename -like 'BELDATRO*'} | Remove-Appxprovisionedpackage -online");

                // invoke execution on the pipeline (collecting output)
                Collection<string> PSOutput = PowerShellInstance.Invoke<string>();
                foreach(string line in PSOutput)
                {
                    Console.WriteLine(line);
                }
    
            }
        }
    }
}
