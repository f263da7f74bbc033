// Stand-in device: it starts the app as Android does at launch, draws the screen as text and
// takes taps, long presses and typing, one command a line. It draws from the views that
// Xamarin.Forms holds and knows nothing of the app's own classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xamarin.Forms;

namespace Android
{
	public class StandInDevice
	{
		internal static Page Screen { get; set; }

		Page Page { get; }

		StandInDevice(Page page)
		{
			Page = page;
		}

		static void Main()
		{
			StandInDevice device = Launch();
			Console.WriteLine(device.Draw());
			string line;
			while ((line = Console.ReadLine()) != null)
				Console.WriteLine(device.Run(line));
		}

		/// <summary>
		/// Creates the class marked [Activity(MainLauncher = true)] and calls its OnCreate.
		/// </summary>
		public static StandInDevice Launch()
		{
			// The device runs everything on its one thread: an awaited task goes on where it ends.
			SynchronizationContext.SetSynchronizationContext(null);
			Type launcher = typeof(StandInDevice).Assembly.GetTypes()
				.First(t => t.GetCustomAttribute<App.ActivityAttribute>()?.MainLauncher == true);
			var activity = (App.Activity)Activator.CreateInstance(launcher);
			activity.Create(null);
			return new StandInDevice(Screen);
		}

		/// <summary>
		/// Runs one command and returns what the device prints: messages, then the screen.
		/// </summary>
		public string Run(string line)
		{
			SynchronizationContext.SetSynchronizationContext(null);
			var said = new StringBuilder();
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (words.FirstOrDefault())
				{
					case "tap":
						foreach (string label in words.Skip(1))
						{
							Button button = RowButtons().Concat(Keys()).FirstOrDefault(b => b.Text == label);
							if (button == null)
								said.AppendLine("no " + label + " on screen");
							else
								button.SendClicked();
						}
						break;
					case "row":
						int row = int.Parse(words[1]);
						List.NotifyRowTapped(row, Row(row));
						break;
					case "hold":
						string action = string.Join(" ", words.Skip(2));
						MenuItem item = Row(int.Parse(words[1])).ContextActions.FirstOrDefault(m => m.Text == action)
							?? throw new NotOnScreen(action + " on row " + words[1]);
						((IMenuItemController)item).Activate();
						break;
					case "type":
						Entry(int.Parse(words[1])).Text = string.Join(" ", words.Skip(2));
						break;
					case "done":
						Entry(int.Parse(words[1])).SendCompleted();
						break;
					default:
						said.AppendLine("commands: tap LABEL..., row N, hold N ACTION, type N TEXT, done N");
						break;
				}
			}
			catch (NotOnScreen e)
			{
				said.AppendLine("no " + e.Message);
			}
			catch (Exception e)
			{
				said.AppendLine("app error: " + e.GetType().Name + ": " + e.Message);
			}
			return said.Append(Draw()).ToString();
		}

		/// <summary>
		/// Each row as "N:" and a line for each part of its cell, then the keys outside the list.
		/// </summary>
		public string Draw()
		{
			var screen = new StringBuilder();
			for (int i = 0; i < Rows.Count; i++)
			{
				screen.AppendLine(i + ":");
				foreach (Element part in Children(Row(i).View))
					screen.AppendLine(Text(part));
			}
			return screen.Append("keys: " + string.Join(" ", Keys().Select(b => b.Text))).ToString();
		}

		ListView List => Descendants(Page).OfType<ListView>().First();

		ITemplatedItemsList<Cell> Rows => ((ITemplatedItemsView<Cell>)List).TemplatedItems;

		ViewCell Row(int n)
		{
			if (n < 0 || n >= Rows.Count)
				throw new NotOnScreen("row " + n);
			return (ViewCell)Rows[n];
		}

		Entry Entry(int n)
		{
			return Descendants(Row(n).View).OfType<Entry>().FirstOrDefault()
				?? throw new NotOnScreen("entry on row " + n);
		}

		IEnumerable<Button> RowButtons()
		{
			return Enumerable.Range(0, Rows.Count).SelectMany(n => Descendants(Row(n).View)).OfType<Button>();
		}

		IEnumerable<Button> Keys()
		{
			return Descendants(Page).OfType<Button>();
		}

		static IReadOnlyList<Element> Children(Element element)
		{
			return ((IElementController)element).LogicalChildren;
		}

		// The list's rows are left out: they are drawn from its cells.
		static IEnumerable<Element> Descendants(Element element)
		{
			yield return element;
			if (element is ListView)
				yield break;
			foreach (Element child in Children(element))
				foreach (Element d in Descendants(child))
					yield return d;
		}

		static bool IsBar(Element element)
		{
			return element is BoxView box && box.HeightRequest >= 0 && box.WidthRequest < 0;
		}

		static string Text(Element element)
		{
			IReadOnlyList<Element> children = Children(element);
			string text;
			switch (element)
			{
				case Label label:
					text = label.Text;
					break;
				case Entry entry:
					text = "[" + entry.Text + "]";
					break;
				case Button button:
					text = "<" + button.Text + ">";
					break;
				case BoxView box:
					text = box.WidthRequest >= 0 ? "|" : "";
					break;
				case Grid grid:
					// A cell in a higher row than the one before it is raised, as an exponent is.
					text = string.Concat(children.Select((c, k) =>
						k > 0 && Grid.GetRow((BindableObject)c) < Grid.GetRow((BindableObject)children[k - 1]) ? "^(" + Text(c) + ")" : Text(c)));
					break;
				case StackLayout stack when stack.Orientation == StackOrientation.Vertical && children.Any(IsBar):
					int bar = children.ToList().FindIndex(IsBar);
					text = "(" + string.Concat(children.Take(bar).Select(Text)) + ")/("
						+ string.Concat(children.Skip(bar + 1).Select(Text)) + ")";
					break;
				default:
					text = string.Concat(children.Select(Text));
					break;
			}
			if (element is VisualElement visual && visual.BackgroundColor.A > 0 && visual.BackgroundColor.A < 1)
				text += "{" + visual.BackgroundColor.ToHex() + "}";
			return text;
		}

		// What a command names is not on the screen: the device says so, the app sees nothing.
		class NotOnScreen : Exception
		{
			public NotOnScreen(string what) : base(what)
			{
			}
		}
	}
}
