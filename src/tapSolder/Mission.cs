/*
 * Plain data: a mission id, its enemy count and a speed.
 */
namespace tapSolder
{
    public class Mission
    {
        public int IdMission;

        public int CountEmpty;
        public float Speed;
    }
}
