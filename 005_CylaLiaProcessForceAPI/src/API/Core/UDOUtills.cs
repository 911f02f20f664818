namespace CylaLia.ProcessForce.API.Core
{
    public static class UDOUtills
    {
        /// <summary>
        /// The object in the newest version of its class (the manufacturing order screen asks it for the order it then
        /// reads from the form). A judgement: the API has one version of each object, so it is the object given.
        /// </summary>
        public static T GetLastVersionUDO<T>(T udo) where T : class
        {
            return udo;
        }
    }
}
