/*
 * Declares an untyped content holder and a typed variant that shadows it.
 */
namespace Renvidex.Tech.General.Containerisation
{
	public interface IContainer
	{
		object Content { get; set; }
	}

    public interface IContainer<T> : IContainer
    {
		new T Content { get; set; }
	}
}
