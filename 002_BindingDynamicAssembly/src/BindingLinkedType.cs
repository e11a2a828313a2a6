/*
 * Holds no state or behaviour: an empty class with a parameterless constructor.
 */
using Framework.Data;
namespace BindingDynamicAssembly
{
public class BindingLinkedType
{
	public BindingLinkedType ()
	{


	}
}

}
