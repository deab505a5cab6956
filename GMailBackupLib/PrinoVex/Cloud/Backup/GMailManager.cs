/*
 * Declares a class with one no-argument constructor that does nothing; it holds no state.
 */
using System.ServiceProcess;
using System.Configuration.Install;
using System.Resources;
using Chilkat;
using log4net;
using log4net.Config;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace PrinoVex.Cloud.Backup
{
    class GMailManager
    {
        public GMailManager()
        {

        }
    }
}
