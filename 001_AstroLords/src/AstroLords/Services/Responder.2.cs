namespace AstroLords.Services
{
	public delegate void ResponderResultHandler<T>(T response) where T: Response;

	public delegate void ResponderResultHandler(Response response);
}
