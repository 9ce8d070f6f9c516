// Stand-in for FirebaseApp (Firebase Unity SDK): every dependency is present, so checks answer Available; the fix
// tasks complete through the player loop.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavilableMissing,
        UnavailablePermission,
        UnavailableUpdaterequired,
        UnavailableUpdating,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }

        /// <summary>Completes in the next frame of the player loop.</summary>
        public static Task FixDependenciesAsync()
        {
            return CheckAndFixDependenciesAsync();
        }

        /// <summary>Completes in the next frame of the player loop with the status of CheckDependencies.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            var done = new TaskCompletionSource<DependencyStatus>();
            UnityEngine.Engine.NextFrame(() => done.SetResult(CheckDependencies()));
            return done.Task;
        }
    }
}
