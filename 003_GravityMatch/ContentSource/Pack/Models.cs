namespace GravityMatch.ContentPack
{
    static class Models
    {
        public static void Write(string root)
        {
        }
    }
}
