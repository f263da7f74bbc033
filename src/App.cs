/*
 * Starts the application with a CalcView as its main page.
 */
using Xamarin.Forms;

namespace Limit
{
	public class App : Application
	{
		public App()
		{
			MainPage = new CalcView();
		}
	}
}
