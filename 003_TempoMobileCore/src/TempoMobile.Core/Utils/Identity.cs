/*
 * Keeps one process-wide Identity whose service is passed in through Init rather than resolved
 * from a container.
 */
using TempoMobile.Core.Services.Interfaces;

namespace TempoMobile.Core
{
    public class Identity
    {
        private IIdentityService _identityService; 

        private static Identity _identity;
        
        public IIdentityService Service { get { return _identityService; } }

        /// <summary>
        /// Returns null until Init has run, because this getter never creates the instance itself.
        /// </summary>
        public static Identity Instance
        {
            get
            {
                return _identity;
            }
        }
        private Identity()
        {}
        
        /// <summary>
        /// Only the first call takes effect, and later calls are ignored even if they pass another
        /// service.
        /// </summary>
        public static void Init(IIdentityService identityService)
        {
            if (_identity == null)
            {
                _identity = new Identity();
                _identity._identityService = identityService;
            }
        }    
    }
}
