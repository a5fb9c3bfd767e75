/*
 * Class with only an empty constructor and no state.
 */
namespace MCEMediaManager.Code
{
    class TVDB
    {
        public TVDB()
        {
        }
    }
}
