/*
 * Returns a task already completed with the given result, built through a TaskCompletionSource.
 */
using System.Threading.Tasks;

namespace FenveRix.Helpers
{
    public static class TaskUtils
    {
        public static Task<T> TaskFromResult<T>(T result)
        {
            var taskCompletion = new TaskCompletionSource<T>();
            taskCompletion.SetResult(result);
            return taskCompletion.Task;
        }
    }
}
