// Stand-in for System.Deployment.Application.ApplicationDeployment (ClickOnce), which Mono's System.Deployment
// does not hold. ConfigurationManager asks it whether the program was deployed over the network to find
// Config.xml: under Mono the program never is, so Config.xml is read from the working folder.
namespace System.Deployment.Application
{
    public class ApplicationDeployment
    {
        public static bool IsNetworkDeployed
        {
            get { return false; }
        }

        public static ApplicationDeployment CurrentDeployment
        {
            get { throw new InvalidOperationException("The application is not network deployed."); }
        }

        public string DataDirectory
        {
            get { return null; }
        }
    }
}
