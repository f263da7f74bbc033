/*
 * Runs a calculator page that keeps a list of expression rows and one current row that the
 * on-screen keyboard edits. Keyboard events copy the typed text and cursor into the current row.
 * The row's Expr setter rebuilds its display and raises change notifications, so the list re-reads
 * Result, which the shared CalcCore recomputes on every read. Send, tap and delete move the
 * current row through UpdateCurrentExpr, which hands the blinking cursor and the keyboard contents
 * to the new row. A definition entry on a row writes a name into NameDefinedVar, and the page's
 * handler then stores the row's parsed expression under that name in the core.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Limit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalcView : ContentPage
    {
        /// <summary>
        /// One core is shared by every row, so a variable defined from one row is visible to Result
        /// in all the others.
        /// </summary>
        CalcCore Core { get; set; }
        Keyboard Keyboard { get; set; }
        ObservableCollection<ExprCalc> ExprList { get; set; }

        /// <summary>
        /// Null when the list is empty; Send and delete test for null to decide when a new row must
        /// be appended.
        /// </summary>
        ExprCalc LastExpr 
        { 
            get 
            {
                if (ExprList.Count == 0) return null;
                else return ExprList[ExprList.Count - 1];
            } 
        }
        /// <summary>
        /// Not always in ExprList: at start it is the placeholder built in the constructor, which
        /// is never added.
        /// </summary>
        ExprCalc CurrentExpr { get; set; }

        public CalcView()
        {
            InitializeComponent();

            ListCalc.ItemTapped += ListView_ItemTapped;

            Core = new CalcCore();
            Keyboard = new Keyboard(main);
            ExprList = new ObservableCollection<ExprCalc>();
            // A placeholder row exists so that the first UpdateCurrentExpr has a non-null row to
            // switch away from.
            CurrentExpr = new ExprCalc(Core, "");

            ListCalc.ItemsSource = ExprList;

            //On lance un première page / affiche une expression vide bidon (obligé pour l'update des clavier et autr)
            SendButton_Clicked(null, null);

            //Abonnement aux evenements du clavier
            Keyboard.Typing.TextChanged += Typing_TextChanged;
            // The operator at index 8 acts as the enter key, so this depends on the order in which
            // Keyboard builds its operators.
            Keyboard.Operators.ElementAt(8).Button.Clicked += SendButton_Clicked;
            foreach(ButtonCalc b in Keyboard.Cursors)
            {
                b.Button.Clicked += MoveCursor_Clicked;
            }

            main.Children.Add(Keyboard.Display);
        }

        /// <summary>
        /// Cursor is copied before Expr because the Expr setter inserts the "|" marker at Cursor;
        /// with text "12+3" and cursor 2 the display shows "12|+3".
        /// </summary>
        void Typing_TextChanged(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            CurrentExpr.Cursor = Keyboard.Cursor;
            CurrentExpr.Expr = entry.Text;
        }

        /// <summary>
        /// Assigning Expr to itself runs its setter, which redraws the marker at the new cursor
        /// position and raises the change notifications.
        /// </summary>
        void MoveCursor_Clicked(object sender, EventArgs e)
        {
            CurrentExpr.Cursor = Keyboard.Cursor;
            CurrentExpr.Expr = CurrentExpr.Expr;
        }

        /// <summary>
        /// On the constructor's call the placeholder is current and LastExpr is null: the first
        /// test fails, Remove finds nothing, and AppendOC creates the first real row.
        /// </summary>
        void SendButton_Clicked(object sender, EventArgs e)
        {
            // Entering the newest entry, when it is not empty, stores its result as the answer
            // variable, so later expressions can reuse the last answer.
            if(CurrentExpr == LastExpr && LastExpr.Expr != "")
            {
                // The displayed result string is stored here, while named definitions store the
                // parsed expression instead.
                Core.NewVarDefinied(Constants.char_ans.ToString(), LastExpr.Result);
            }
            //Remove expr if empty
            if (CurrentExpr.Expr == "" && CurrentExpr != LastExpr)
            {
                ExprList.Remove(CurrentExpr);
            }

            //Create a new one
            if (LastExpr == null || LastExpr.Expr != "") AppendOC();

            //Else last expr is empty, therefore we can just use it as current expr
            else if (LastExpr.Expr == "") UpdateCurrentExpr(LastExpr);

            ScrollDown();
        }

        void MenuItemDefVar_Clicked(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            // CommandParameter holds the row the menu item belongs to, which becomes current
            // before it gets its definition controls.
            UpdateCurrentExpr(mi.CommandParameter as ExprCalc);
            CurrentExpr.CreateDefinitionVar();
        }

        void MenuItemCopyExpr_Clicked(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            // The text is read when the item is clicked.
            Clipboard.SetTextAsync((mi.CommandParameter as ExprCalc).Expr);
        }

        void MenuItemCopyResult_Clicked(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            // Result is recomputed by the core at the moment of copying.
            Clipboard.SetTextAsync((mi.CommandParameter as ExprCalc).Result);
        }

        /// <summary>
        /// When the deleted row is the one being edited, the keys go on with the newest row left,
        /// or with a new empty row when none is left.
        /// </summary>
        void MenuItemDelete_Clicked(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            var del = mi.CommandParameter as ExprCalc;
            ExprList.Remove(del);
            if (del == CurrentExpr)
            {
                // With no rows left, a new empty row is appended so the keys always have a row to
                // edit.
                if (LastExpr == null) AppendOC();
                else UpdateCurrentExpr(LastExpr);
            }
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // An empty current row is discarded when the user leaves it, unless it is the row that
            // was tapped.
            if (CurrentExpr.Expr == "" && CurrentExpr != e.Item)
            {
                ExprList.Remove(CurrentExpr);
            }
            UpdateCurrentExpr(e.Item as ExprCalc);
        }

        void ViewCell_Tapped(object sender, EventArgs e)
        {
            var viewCell = sender as ViewCell;
            viewCell.View.Focus();
        }

        void ListView_CellAdded(object sender, EventArgs e)
        {
        }

        void ScrollDown()
        {
            // The newest row is brought to the bottom edge without animation.
            ListCalc.ScrollTo(LastExpr, ScrollToPosition.End, false);
        }

        void AppendOC()
        {
            ExprCalc tmp = new ExprCalc(Core);
            // Each new row's name entry is wired to the page, so a definition made later on that
            // row reaches the core.
            tmp.NameDefinedVar.TextChanged += NameDefinedVar_TextChanged;

            // The row becomes current before it is added, so its blink already runs when the list
            // shows it.
            UpdateCurrentExpr(tmp);
            ExprList.Add(CurrentExpr);
        }

        void UpdateCurrentExpr(ExprCalc upd)
        {
            // The old row is unflagged and its blink stopped first, so only one row shows a
            // cursor.
            CurrentExpr.IsCurrentExpr = false;
            CurrentExpr.StopAnimationCursorAsynch();

            CurrentExpr = upd;
            CurrentExpr.IsCurrentExpr = true;
            CurrentExpr.AnimationCursorAsync();

            // The keyboard takes over the row's cursor and text, so further typing continues that
            // row where it left off.
            Keyboard.Cursor = upd.Cursor;
            Keyboard.Expr = upd.Expr;
        }

        public void NameDefinedVar_TextChanged(object sender, EventArgs e)
        {
            var entry = (Entry)sender;

            string newName = entry.Text;

            // The empty name is skipped; this also absorbs the first of the two changes that
            // DefinitionVarEntry_Completed makes.
            if (newName != "")
            {
                // The parsed form of the row whose name entry this is gets stored under the name,
                // not the displayed result.
                string parsedCmd = ExprList.First(x => x.NameDefinedVar == entry).ParsedExpr;
                // Every row in the list is expected to own its entry, as First throws when no row
                // matches.
                Core.NewVarDefinied(newName, parsedCmd);
            }
        }
    }
    
    /// <summary>
    /// Fixed names used by the calculator; char_ans is the variable name under which Send stores
    /// the last answer.
    /// </summary>
    class Constants
    {
        public const char char_ans = 'ₔ';

        public const string name_fraction = "FRA";

        public const string name_factorial = "FAC";
        public const string name_absolutevalue = "ABS";

        public const string name_square = "SQR";

        public const string name_squareroot = "SQT";

        public const string name_power = "POW";
        public const string name_exponential = "EXP";

        public const string name_naturallogarithm = "LGN";

        public const string name_logarithm = "LOG";
        public const string name_powerten = "TEN";

        public const string name_sin = "SIN";
        public const string name_cos = "COS";
        public const string name_tan = "TAN";

        public const string name_arcsin = "ASN";

        public const string name_arccos = "ACS";

        public const string name_arctan = "ATN";

        public const string name_hyperbolicsin = "SNH";
        public const string name_hyperboliccos = "CSH";

        public const string name_hyperbolictan = "TNH";

        public const string name_archyperbolicsin = "ASH";
        public const string name_archyperboliccos = "ACH";

        public const string name_archyperbolictan = "ATH";

        public const string name_derivative = "DIFF";
        public const string name_integral = "INT";
    }

    /// <summary>
    /// A single list row: its text, cursor position, drawn display and optional definition
    /// controls; Result, ParsedExpr and Validity are recomputed on each read, not cached.
    /// </summary>
    class ExprCalc : BindableObject
    {
        //Core Instance
        public CalcCore Core { get; set; }

        //Is the last var selected by the user
        public bool IsCurrentExpr { get; set; }

        //Expression entered by user
        string expr;
        public string Expr 
        { 
            get 
            { 
                return expr;
            }

            //Updates exprStr, renderExpr and result 
            set
            {
                //Expression principale entré par l'utilisateur
                expr = value;

                //Formatage pour affiche l'expression mathématique classique
                List<string> displayStr = new List<string>() { expr.Insert(Cursor, "|") };
                // Cursor must lie between 0 and the text length, or Insert throws; with "abc" and
                // Cursor 1 the display gets "a|bc".
                DisplayExpr = new BlockDisplay(displayStr, CursorBoxView);

                // Any edit turns the definition entry red again, so green only follows a
                // definition made after the last change.
                AlertUserDefineVar(false);
                // Result and RenderExpr are announced as well, since both are derived from the
                // text.
                OnPropertyChanged("Expr");
                OnPropertyChanged("Result");
                OnPropertyChanged("RenderExpr");
            }
        }

        //Position curseur dans expr
        public int Cursor { get; set; }
        public BoxView CursorBoxView { get; set; }

        public BlockDisplay DisplayExpr { get; set; }

        //Expr to display on list view
        public StackLayout RenderExpr
        {
            get
            {
                // A new layout is built on each read: white, or red when the core gives an empty
                // result for non-empty text.
                Color c = new Color(1, 1, 1);

                if (Result == "" && Expr != "")
                {
                    c = RedAlertColor;
                }

                StackLayout s = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = c };
                s.Children.Add(DefinitionVar);
                s.Children.Add(DisplayExpr.GetDisplay());

                return s;
            }
        }

        /// <summary>
        /// Not added to any layout here; its Text changes carry the chosen name to the page's
        /// handler.
        /// </summary>
        public Entry NameDefinedVar { get; set; }

        public Entry DefinitionVarEntry { get; set; } //Entry for the name of var to define
        public Button DefinitionVarButton { get; set; } //Button for the name of var to define

        public StackLayout DefinitionVar { get; set; }

        /// <summary>
        /// Both alert colours are 10% opaque tints.
        /// </summary>
        Color GreenAlertColor { get { return new Color(0, 1, 0, 0.1); } }
        Color RedAlertColor { get { return new Color(1, 0, 0, 0.1); } }

        //Result of computation of cmd
        public string Result
        {
            get { return Compute(); }
        }

        public string ParsedExpr
        {
            // The parsed form is what a named definition stores in the core.
            get { return CalcCore.ParseForXcas(Expr); }
        }

        public bool Validity
        {
            get
            {
                return CalcCore.ValidExpression(ParsedExpr);
            }
        }

        public ExprCalc(CalcCore core, String s = "")
        {
            Core = core;
            DefinitionVar = new StackLayout();
            NameDefinedVar = new Entry();
            // The marker is a 1.5-wide black line whose opacity the blink animation changes.
            CursorBoxView = new BoxView { Color = new Color(0, 0, 0), WidthRequest = 1.5 };
            // Set last because the Expr setter uses Cursor (0 by default) and CursorBoxView, and
            // Result uses Core.
            Expr = s;
        }

        public void CreateDefinitionVar()
        {
            // Calling this again replaces the previous controls; the RenderExpr notification makes
            // the list show the new ones.
            DefinitionVar = new StackLayout { Orientation=StackOrientation.Horizontal };

            DefinitionVarEntry = new Entry { BackgroundColor = RedAlertColor, MinimumWidthRequest = 100 };
            DefinitionVarButton = new Button               
            { 
                Text = ":=", 
                BackgroundColor = Color.GhostWhite, 
                TextColor = Color.DarkBlue,    
                WidthRequest = 40 
            };

            DefinitionVarEntry.Completed += DefinitionVarEntry_Completed;
            DefinitionVarEntry.TextChanged += DefinitionVarEntry_TextChanged;
            // The Enter key and the ":=" button both go through the same completion handler.
            DefinitionVarButton.Clicked += DefinitionVarEntry_Completed;

            DefinitionVar.Children.Add(DefinitionVarEntry);
            DefinitionVar.Children.Add(DefinitionVarButton);

            OnPropertyChanged("RenderExpr");
        }

        public void DefinitionVarEntry_Completed(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(DefinitionVarEntry.Text))
            {
                // Clearing first makes TextChanged fire even when the same name is confirmed
                // again; typing "x" leads to "" and then "X".
                NameDefinedVar.Text = ""; //Less work
                NameDefinedVar.Text = DefinitionVarEntry.Text.ToUpper();

                AlertUserDefineVar(true);
            }
        }

        public void DefinitionVarEntry_TextChanged(object sender, EventArgs e)
        {
            AlertUserDefineVar(false);
        }

        void AlertUserDefineVar(bool defined)
        {
            // Null until CreateDefinitionVar runs, so the constructor's call through the Expr
            // setter does nothing.
            if (DefinitionVarEntry != null)
            {
                if (defined) DefinitionVarEntry.BackgroundColor = GreenAlertColor;
                else DefinitionVarEntry.BackgroundColor = RedAlertColor;
            }
        }

        // Counts the stops, so a blink loop ends at the first stop after it started.
        int blinkStops;

        public async Task AnimationCursorAsync()
        {
            // 10000 cycles of 2 × 500 ms blink for about 10000 s, roughly 2.8 hours, until the
            // cursor is stopped.
            uint it = 10000;
            uint halfblink = 500;
            // A snapshot of the stop count; one Stop call makes it differ and ends the loop.
            int stops = blinkStops;

            // The check runs only between full cycles, so after cancelling the fade, the loop
            // leaves at its next test.
            for (int i = 0; i < it && stops == blinkStops; i++)
            {
                await CursorBoxView.FadeTo(0, halfblink);
                await CursorBoxView.FadeTo(1, halfblink);
            }
        }

        public async Task StopAnimationCursorAsynch()
        {
            // Counting the stop ends the fade loop, cancelling ends its running fade, and the
            // short fade leaves the cursor hidden.
            blinkStops++;
            CursorBoxView.CancelAnimations();
            await CursorBoxView.FadeTo(0, 10);
        }

        string Compute()
        {
            // An empty string from the core is what RenderExpr treats as no result.
            return Core.ComputeVar(Expr);
        }
    }
}
