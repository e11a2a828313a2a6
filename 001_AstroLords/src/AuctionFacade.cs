/*
 * Gives static access to the auction controller, model and view. Each constructed facade
 * overwrites the shared instance, so the accessors return the parts of the most recently
 * constructed one.
 */
using UnityEngine;

public class AuctionFacade : TypedAppFacade<AuctionFacade>
{
	private readonly AuctionController _controller;
	private readonly AuctionModel _model;
	private readonly AuctionView _view;

	public AuctionFacade(AuctionController controller, AuctionModel model, AuctionView view) : base(model, controller.gameObject)
	{
		_instance = this;
		_controller = controller;
		_model = model;
		_view = view;
	}

	protected override void acivate()
	{
		base.acivate();
	}

	public static AuctionController Controller
	{
		get { return _instance._controller; }
	}

	public static AuctionModel Model
	{
		get { return _instance._model; }
	}

	public static AuctionView View
	{
		get { return _instance._view; }
	}
}
