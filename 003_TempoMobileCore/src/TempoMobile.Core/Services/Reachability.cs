/*
 * Exposes a single, lazily created reachability wrapper whose service is resolved from the
 * bootstrapper's Autofac container, so the container must be built before the first read of
 * Instance.
 */
using Autofac;
using FenveRix;
using FenveRix.Bootstrapping;
using FenveRix.Net;

namespace TempoMobile.Core
{
    public class Reachability
    {
        private IReachabilityService _reachabilityService; 
        
        private static Reachability _reachability;

        public IReachabilityService Service { get { return _reachabilityService; } }

        /// <summary>
        /// Reading Instance runs Init every time, so the first read creates the object and later
        /// reads return that same one.
        /// </summary>
        public static Reachability Instance { get { Init();  return _reachability; } }

        private Reachability()
        {
            _reachabilityService = Bootstrapper.Container.Resolve<IReachabilityService>();
        }
                  
        public static void Init()
        {
            if (_reachability == null)
            {
                _reachability = new Reachability();
            }
        }        
    }
}
