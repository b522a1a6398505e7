using System;
using System.Threading.Tasks;

namespace ERP.Domain
{
    public static class AsyncHelpers
    {
        /// <summary>Runs an async method to its end from synchronous code.</summary>
        public static void RunSync(Func<Task> task) {
            Task.Run(task).GetAwaiter().GetResult();
        }

        public static T RunSync<T>(Func<Task<T>> task) {
            return Task.Run(task).GetAwaiter().GetResult();
        }
    }
}
