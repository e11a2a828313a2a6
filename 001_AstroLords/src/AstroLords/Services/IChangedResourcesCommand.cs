/*
 * Commands that expose a list of changed resources. The base variant also gives a base id.
 */
namespace AstroLords.Services
{
	public interface IChangedResourcesCommand
	{
		System.Collections.Generic.List<AstroLords.Domain.ResourceInfo> getChangedResources {get;}
	}
	
	public interface IChangedResourcesOnBaseCommand: IChangedResourcesCommand
	{
		long getBaseId {get;}
	}
}
