/*
 * Declares an empty class with only a public parameterless constructor.
 */
namespace browserClient
{
    class ClientManagerBeanInfo
    {
        public ClientManagerBeanInfo()
		{
		}
	}
}
