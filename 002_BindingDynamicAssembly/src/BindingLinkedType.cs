/*
 * Holds no state or behaviour: an empty class with a parameterless constructor.
 */
namespace BindingDynamicAssembly
{
public class BindingLinkedType
{
	public BindingLinkedType ()
	{


	}
}

}
