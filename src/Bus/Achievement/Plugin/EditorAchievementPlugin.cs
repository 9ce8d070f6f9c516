/*
 * Editor backend that keeps all base defaults: never authenticated, calls do nothing.
 */
namespace Bus.Achievement.Plugin
{
    public class EditorAchievementPlugin : AchievementPlugin
    {
    }
}
