/*
 * Builds an on-screen calculator keyboard in Xamarin.Forms and edits an expression string held in
 * an Entry according to key presses. The constructor creates button styles and the ButtonCalc
 * keys, lays them out in grids, wires their Clicked events, then assembles Display as three
 * stacked children: a slot for a swappable function pad, a navigation bar, and the digit and
 * operator pad. A key press is mapped back to its ButtonCalc by GetParentFromButton, and its
 * ExprContent is routed to EnterChar, RemoveChar or ClearEntry, which rewrite Typing.Text. The
 * editing methods share a separate Cursor index into that text; EnterChar and RemoveChar pass the
 * new text to UpdateCursor, which clamps Cursor to the text length, before assigning it. Function
 * tokens are a five-character "{ABC," header, comma-separated slots and a closing brace, and the
 * cursor and delete logic step over that header as one unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Limit {
    class Keyboard {
        /*
        List that will have the different keyboard sections
        Each section will have container layout for displaying
        */

        public List<ButtonCalc> Numbers { get; }
        /// <summary>
        /// Indexes 0 to 5 are +, -, ÷, ×, ( and ), and indexes 6, 7 and 8 are the del, clr and
        /// execute keys; the operator grid places buttons by these indexes.
        /// </summary>
        public List<ButtonCalc> Operators { get; }
        /// <summary>
        /// Each entry's ExprContent is the text inserted into the expression, while the second
        /// constructor argument is only the label shown on the key.
        /// </summary>
        public List<ButtonCalc> Functions { get; }
        /// <summary>
        /// Holds "&lt;" at index 0 and "&gt;" at index 1; these are wired to
        /// ButtonMoveCursor_Clicked rather than ButtonChar_Clicked.
        /// </summary>
        public List<ButtonCalc> Cursors { get; }
        /// <summary>
        /// Each ExprContent is "FX" followed by an index into FunctionLayouts, parsed by
        /// KeyboardAction_Clicked.
        /// </summary>
        public List<ButtonCalc> Navig { get; }
        public List<ButtonCalc> Alphabet { get; }

        /// <summary>
        /// The Entry whose Text is the expression being edited; every editing method reads and
        /// writes Text directly.
        /// </summary>
        public Entry Typing { get; set; }

        /// <summary>
        /// Alias for Typing.Text; ClearEntry clears the expression through it.
        /// </summary>
        public String Expr {
            get => Typing.Text;
            set => Typing.Text = value;
        }

        public int ExprLen // For convenience
        {
            get => Typing.Text.Length;
        }

        /// <summary>
        /// Insertion index into Typing.Text counted in characters, kept apart from the Entry's own
        /// caret; 0 is before the first character and ExprLen is after the last.
        /// </summary>
        public int Cursor { get; set; }

        /// <summary>
        /// These are the ExprContent values of the three control keys and are matched in
        /// ButtonChar_Clicked's switch, so changing one here changes which key triggers which
        /// action.
        /// </summary>
        const string delStr = "del";
        const string clrStr = "clr";
        const string exeStr = "↲";

        /// <summary>
        /// Index 0 holds the scientific pad and index 1 the letter pad, in the order the
        /// constructor adds them; a navigation key's "FX" number selects one.
        /// </summary>
        protected List<StackLayout> FunctionLayouts { get; }
        public StackLayout Display { get; set; }
        public List<Style> Styles { get; }
        public ResourceDictionary Resources { get; }

        /// <summary>
        /// Casts the third child of Display, so it depends on the constructor adding the function
        /// slot, navBar and keyboard in that order.
        /// </summary>
        protected Grid MainKB {
            get => (Grid) Display.Children[2];
        }

        /// <summary>
        /// The first child of Display; KeyboardAction_Clicked keeps at most one FunctionLayouts
        /// entry inside it at a time.
        /// </summary>
        protected StackLayout FxKB {
            get => (StackLayout) Display.Children[0];
        }

        /// <summary>
        /// Order matters here: styles must be registered before any key looks one up by name,
        /// buttons must exist before handlers are attached and before the grids place them, and
        /// Display must be built before FxKB is used on the last line.
        /// </summary>
        public Keyboard(StackLayout main) {
            ResetCursor();
            Numbers = new List<ButtonCalc>();
            Operators = new List<ButtonCalc>();
            Functions = new List<ButtonCalc>();
            Cursors = new List<ButtonCalc>();
            Navig = new List<ButtonCalc>();
            Alphabet = new List<ButtonCalc>();
            Typing = new Entry();

            Styles = new List<Style>();
            Resources = new ResourceDictionary();
            FunctionLayouts = new List<StackLayout>();

            //Button style
            Styles.Add(new Style(typeof(Button)) {
                Setters = {
                    new Setter {
                        // Styles are kept by position and registered under names by index after
                        // this block, so inserting or reordering a style here shifts which name
                        // gets which look.
                        Property = VisualElement.BackgroundColorProperty,
                        Value = "#8CE4FF"
                    },
                    new Setter {
                        Property = Button.TextColorProperty,
                        Value = "#666F7D"
                    },
                    new Setter {
                        Property = Button.BorderWidthProperty,
                        Value = 0
                    },
                    new Setter {
                        Property = Button.MarginProperty,
                        Value = 0
                    },
                }
            });

            Styles.Add(new Style(typeof(Button)) {
                Setters = {
                    new Setter {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = "#8CBEFF"
                    },
                    new Setter {
                        Property = Button.TextColorProperty,
                        Value = "#EDF3FF"
                    },
                    new Setter {
                        Property = Button.BorderWidthProperty,
                        Value = 0
                    },
                    new Setter {
                        Property = Button.MarginProperty,
                        Value = 0
                    },
                }
            });
            Styles.Add(new Style(typeof(Button)) {
                Setters = {
                    new Setter {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = "#FFA78C"
                    },
                    new Setter {
                        Property = Button.TextColorProperty,
                        Value = "#FFF48C"
                    },
                    new Setter {
                        Property = Button.BorderWidthProperty,
                        Value = 0
                    },
                    new Setter {
                        Property = Button.MarginProperty,
                        Value = 0
                    },
                }
            });
            Styles.Add(new Style(typeof(Button)) {
                Setters = {
                    new Setter {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = Color.Gray
                    },
                    new Setter {
                        Property = Button.TextColorProperty,
                        Value = Color.White
                    },
                    new Setter {
                        Property = Button.BorderWidthProperty,
                        Value = 0
                    },
                    new Setter {
                        Property = Button.MarginProperty,
                        Value = 0
                    },
                }
            });
            Styles.Add(new Style(typeof(Button)) {
                Setters = {
                    new Setter {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = "#383F54"
                    },
                    new Setter {
                        Property = Button.TextColorProperty,
                        Value = "#FCFDFF"
                    },
                    new Setter {
                        Property = Button.BorderWidthProperty,
                        Value = 0
                    },
                    new Setter {
                        Property = Button.MarginProperty,
                        Value = 0
                    },
                }
            });
            Styles.Add(new Style(typeof(Button)) {
                Setters = {
                    new Setter {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = "#FCFDFF"
                    },
                    new Setter {
                        Property = Button.TextColorProperty,
                        Value = "#383F54"
                    },
                    new Setter {
                        Property = Button.BorderWidthProperty,
                        Value = 0
                    },
                    new Setter {
                        Property = Button.MarginProperty,
                        Value = 0
                    },
                }
            });
            // This style, registered as kbButton, is the one used for the navigation keys and is
            // the only one with a nonzero margin and rounded corners.
            Styles.Add(new Style(typeof(Button)) {
                Setters = {
                    new Setter {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = "#70FFD4",
                    },
                    new Setter {
                        Property = Button.TextColorProperty,
                        Value = "#FFFFFF"
                    },
                    new Setter {
                        Property = Button.BorderWidthProperty,
                        Value = 0
                    },
                    new Setter {
                        Property = Button.MarginProperty,
                        Value = 3
                    },
                    new Setter {
                        Property = Button.BorderRadiusProperty,
                        Value = 15
                    },
                }
            });
            // Registered as varButton and used for the variable keys and the whole letter pad;
            // unlike the others it sets no Margin.
            Styles.Add(new Style(typeof(Button)) {
                Setters = {
                    new Setter {
                        Property = VisualElement.BackgroundColorProperty,
                        Value = "#32313D"
                    },
                    new Setter {
                        Property = Button.TextColorProperty,
                        Value = "#EDF3FF"
                    },
                    new Setter {
                        Property = Button.BorderWidthProperty,
                        Value = 0
                    },
                }
            });

            // Each name maps to a fixed index in Styles: 0 light, 1 dark, 2 vivid, 3 no, 4 black,
            // 5 white, 6 kb and 7 var.
            Resources.Add("lightButton", Styles[0]);
            Resources.Add("darkButton", Styles[1]);
            Resources.Add("vividButton", Styles[2]);
            Resources.Add("noButton", Styles[3]);
            Resources.Add("blackButton", Styles[4]); 
            Resources.Add("whiteButton", Styles[5]); 
            Resources.Add("kbButton", Styles[6]);
            Resources.Add("varButton", Styles[7]);

            //Number section
            Grid gridNumbers = new Grid {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid gridOperat = new Grid {
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            // Each pass adds one equal star-sized column and row to both the number grid and the
            // operator grid.
            for (int i = 0; i < 2; i++) {
                gridNumbers.ColumnDefinitions.Add(new ColumnDefinition
                    {Width = new GridLength(1, GridUnitType.Star)});
                gridNumbers.RowDefinitions.Add(new RowDefinition
                    {Height = new GridLength(1, GridUnitType.Star)});
                gridOperat.ColumnDefinitions.Add(new ColumnDefinition
                    {Width = new GridLength(1, GridUnitType.Star)});
                gridOperat.RowDefinitions.Add(new RowDefinition
                    {Height = new GridLength(1, GridUnitType.Star)});

            }

            // Adds one more star row to each grid on top of those from the loop.
            gridNumbers.RowDefinitions.Add(new RowDefinition
                {Height = new GridLength(1, GridUnitType.Star)});
            gridOperat.RowDefinitions.Add(new RowDefinition
                {Height = new GridLength(1, GridUnitType.Star)});

            // Numbers is filled so that Numbers[d] is digit d for 0 to 9, and index 10 is the
            // decimal point; the placement below relies on this.
            Numbers.Add(new ButtonCalc("0", (Style) Resources["lightButton"]));
            Numbers.Add(new ButtonCalc("1", (Style) Resources["lightButton"]));
            Numbers.Add(new ButtonCalc("2", (Style) Resources["lightButton"]));
            Numbers.Add(new ButtonCalc("3", (Style) Resources["lightButton"]));
            Numbers.Add(new ButtonCalc("4", (Style) Resources["lightButton"]));
            Numbers.Add(new ButtonCalc("5", (Style) Resources["lightButton"]));
            Numbers.Add(new ButtonCalc("6", (Style) Resources["lightButton"]));
            Numbers.Add(new ButtonCalc("7", (Style) Resources["lightButton"]));
            Numbers.Add(new ButtonCalc("8", (Style) Resources["lightButton"]));
            Numbers.Add(new ButtonCalc("9", (Style) Resources["lightButton"]));
            Numbers.Add(new ButtonCalc(".", (Style) Resources["darkButton"]));


            // Digits are laid out phone-style: 1 2 3 on the top row, 4 5 6 below, 7 8 9 on the
            // third row, then "." and 0 on the bottom row.
            gridNumbers.Children.Add(Numbers[1].Button, 0, 0);
            gridNumbers.Children.Add(Numbers[2].Button, 1, 0);
            gridNumbers.Children.Add(Numbers[3].Button, 2, 0);
            gridNumbers.Children.Add(Numbers[4].Button, 0, 1);
            gridNumbers.Children.Add(Numbers[5].Button, 1, 1);
            gridNumbers.Children.Add(Numbers[6].Button, 2, 1);
            gridNumbers.Children.Add(Numbers[7].Button, 0, 2);
            gridNumbers.Children.Add(Numbers[8].Button, 1, 2);
            gridNumbers.Children.Add(Numbers[9].Button, 2, 2);
            gridNumbers.Children.Add(Numbers[10].Button, 0, 3);
            gridNumbers.Children.Add(Numbers[0].Button, 1, 3);

            // The 0 key covers two columns of the bottom row beside the decimal point.
            Grid.SetColumnSpan(Numbers[0].Button, 2);

            // Operators
            Cursors.Add(new ButtonCalc("<", (Style) Resources["whiteButton"]));
            // The two cursor keys go into Cursors and everything after into Operators, so
            // Operators indexes start at 0 with "+".
            Cursors.Add(new ButtonCalc(">", (Style) Resources["whiteButton"]));
            Operators.Add(new ButtonCalc("+", (Style) Resources["darkButton"]));
            Operators.Add(new ButtonCalc("-", (Style) Resources["darkButton"]));
            Operators.Add(new ButtonCalc("÷", (Style) Resources["darkButton"]));
            Operators.Add(new ButtonCalc("×", (Style) Resources["darkButton"]));
            Operators.Add(new ButtonCalc("(", (Style) Resources["darkButton"]));
            Operators.Add(new ButtonCalc(")", (Style) Resources["darkButton"]));
            // del, clr and execute share the Operators list and ButtonChar_Clicked handler with
            // the symbols, and are told apart only by comparing ExprContent with the constants.
            Operators.Add(new ButtonCalc(delStr, (Style) Resources["whiteButton"]));
            Operators.Add(new ButtonCalc(clrStr, (Style) Resources["whiteButton"]));
            Operators.Add(new ButtonCalc(exeStr, (Style) Resources["whiteButton"]));

            // Operator pad: <, > and execute on the top row, ( and ) on the second, + and - on the
            // third with × … wait, rather + - on the third and ÷ × on the fourth, with × at row 2
            // and ÷ at row 3 in the right column.
            gridOperat.Children.Add(Cursors[0].Button, 0, 0);
            gridOperat.Children.Add(Cursors[1].Button, 1, 0);
            gridOperat.Children.Add(Operators[8].Button, 2, 0);
            gridOperat.Children.Add(Operators[6].Button, 0, 1);
            gridOperat.Children.Add(Operators[7].Button, 1, 1);
            gridOperat.Children.Add(Operators[0].Button, 0, 2);
            gridOperat.Children.Add(Operators[1].Button, 1, 2);
            gridOperat.Children.Add(Operators[2].Button, 0, 3);
            gridOperat.Children.Add(Operators[3].Button, 1, 3);
            gridOperat.Children.Add(Operators[4].Button, 2, 2);
            gridOperat.Children.Add(Operators[5].Button, 2, 3);

            // The execute key covers rows 0 and 1 of the right column.
            Grid.SetRowSpan(Operators[8].Button, 2);

            // Outer grid that holds the number pad on the left and the operator pad on the right.
            Grid keyboard = new Grid {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 5,
                ColumnSpacing = 5,
            };

            // The 3:2 star widths give the number pad three fifths of the width and the operator
            // pad two fifths.
            keyboard.ColumnDefinitions.Add(new ColumnDefinition
                {Width = new GridLength(3, GridUnitType.Star)});
            keyboard.ColumnDefinitions.Add(new ColumnDefinition
                {Width = new GridLength(2, GridUnitType.Star)});

            keyboard.RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Star)});

            keyboard.Children.Add(gridNumbers, 0, 0);
            keyboard.Children.Add(gridOperat, 1, 0);

            // Functions 

            Functions.Add(new ButtonCalc("{FRA,,}", "▯∕▯", (Style) Resources["blackButton"]));
            // Function tokens start with a five-character header of "{", three capitals and ",";
            // "{SQR,}" has one slot while "{FRA,,}" and "{POW,,}" have two. EnterChar, RemoveChar
            // and the cursor keys assume that five-character header length.
            Functions.Add(new ButtonCalc("{SQR,}", "▯²", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{SQT,}", "√▯", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{POW,,}", "▯⬞", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{EXP,}", "ℯ⬞", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{LGN,}", "log", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{LOG,}", "log10", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{SIN,}", "sin", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{COS,}", "cos", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{TAN,}", "tan", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{FAC,}", "▯!", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{ASN,}", "asin", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{ACS,}", "acos", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{ATN,}", "atan", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{SNH,}", "sinh", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{CSH,}", "cosh", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{TNH,}", "tanh", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{ASH,}", "asinh", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{ACH,}", "acosh", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{ATH,}", "atanh", (Style) Resources["blackButton"]));
            // This and the remaining entries do not begin with a function header, so EnterChar
            // inserts them unchanged and moves the cursor by their length.
            Functions.Add(new ButtonCalc("%", "%", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("⋿", "⋿", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("{ABS,}", "|▯|", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("x", "x", (Style) Resources["varButton"]));
            Functions.Add(new ButtonCalc("y", "y", (Style) Resources["varButton"]));
            Functions.Add(new ButtonCalc("z", "z", (Style) Resources["varButton"]));
            Functions.Add(new ButtonCalc("=", "=", (Style) Resources["varButton"]));
            Functions.Add(new ButtonCalc("π", "π", (Style) Resources["blackButton"]));
            Functions.Add(new ButtonCalc("ℯ", "ℯ", (Style) Resources["blackButton"]));
            // Shown as "Ans" but inserts the single character in ExprContent.
            Functions.Add(new ButtonCalc("ₔ", "Ans", (Style) Resources["varButton"]));

            // QWERTY
            Alphabet.Add(new ButtonCalc("Q", "Q", (Style) Resources["varButton"]));
            // Letters are added in QWERTY order: indexes 0 to 9 are the top row, 10 to 18 the
            // middle row and 19 to 25 the bottom row, which the letter grid placement depends on.
            Alphabet.Add(new ButtonCalc("W", "W", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("E", "E", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("R", "R", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("T", "T", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("Y", "Y", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("U", "U", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("I", "I", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("O", "O", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("P", "P", (Style) Resources["varButton"]));

            Alphabet.Add(new ButtonCalc("A", "A", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("S", "S", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("D", "D", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("F", "F", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("G", "G", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("H", "H", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("J", "J", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("K", "K", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("L", "L", (Style) Resources["varButton"]));

            Alphabet.Add(new ButtonCalc("Z", "Z", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("X", "X", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("C", "C", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("V", "V", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("B", "B", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("N", "N", (Style) Resources["varButton"]));
            Alphabet.Add(new ButtonCalc("M", "M", (Style) Resources["varButton"]));

            // The order grids are added to rows decides the order of FunctionLayouts, and so which
            // pad "FX0" and "FX1" select.
            List<Grid> rows = new List<Grid>();
            Grid row1 = new Grid {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid row2 = new Grid {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            rows.Add(row1);
            rows.Add(row2);
            // row1, the scientific pad, gets three rows and six columns.
            for (int i = 0; i < 3; i++)
                row1.RowDefinitions.Add(new RowDefinition
                    {Height = new GridLength(1, GridUnitType.Star)});

            for (int i = 0; i < 6; i++)
                row1.ColumnDefinitions.Add(new ColumnDefinition
                    {Width = new GridLength(1, GridUnitType.Star)});

            // row2, the letter pad, gets three rows and ten columns to fit the longest letter row.
            for (int i = 0; i < 3; i++)
                row2.RowDefinitions.Add(new RowDefinition
                    {Height = new GridLength(1, GridUnitType.Star)});

            for (int i = 0; i < 10; i++)
                row2.ColumnDefinitions.Add(new ColumnDefinition
                    {Width = new GridLength(1, GridUnitType.Star)});


            // Function keys are placed by their index in Functions, so reordering the list above
            // moves keys on this pad.
            row1.Children.Add(Functions[1].Button, 0, 0);
            row1.Children.Add(Functions[4].Button, 1, 0);
            row1.Children.Add(Functions[7].Button, 2, 0);
            row1.Children.Add(Functions[10].Button, 3, 0);
            row1.Children.Add(Functions[23].Button, 4, 0);
            row1.Children.Add(Functions[27].Button, 5, 0);
            row1.Children.Add(Functions[2].Button, 0, 1);
            row1.Children.Add(Functions[5].Button, 1, 1);
            row1.Children.Add(Functions[8].Button, 2, 1);
            row1.Children.Add(Functions[21].Button, 3, 1);
            row1.Children.Add(Functions[24].Button, 4, 1);
            row1.Children.Add(Functions[26].Button, 5, 1);
            row1.Children.Add(Functions[3].Button, 0, 2);
            row1.Children.Add(Functions[6].Button, 1, 2);
            row1.Children.Add(Functions[9].Button, 2, 2);
            row1.Children.Add(Functions[0].Button, 3, 2);
            row1.Children.Add(Functions[25].Button, 4, 2);
            row1.Children.Add(Functions[29].Button, 5, 2);

            // Letter keys go in row by row in Alphabet index order.
            row2.Children.Add(Alphabet[0].Button, 0, 0);
            row2.Children.Add(Alphabet[1].Button, 1, 0);
            row2.Children.Add(Alphabet[2].Button, 2, 0);
            row2.Children.Add(Alphabet[3].Button, 3, 0);
            row2.Children.Add(Alphabet[4].Button, 4, 0);
            row2.Children.Add(Alphabet[5].Button, 5, 0);
            row2.Children.Add(Alphabet[6].Button, 6, 0);
            row2.Children.Add(Alphabet[7].Button, 7, 0);
            row2.Children.Add(Alphabet[8].Button, 8, 0);
            row2.Children.Add(Alphabet[9].Button, 9, 0);
            row2.Children.Add(Alphabet[10].Button, 0, 1);
            row2.Children.Add(Alphabet[11].Button, 1, 1);
            row2.Children.Add(Alphabet[12].Button, 2, 1);
            row2.Children.Add(Alphabet[13].Button, 3, 1);
            row2.Children.Add(Alphabet[14].Button, 4, 1);
            row2.Children.Add(Alphabet[15].Button, 5, 1);
            row2.Children.Add(Alphabet[16].Button, 6, 1);
            row2.Children.Add(Alphabet[17].Button, 7, 1);
            row2.Children.Add(Alphabet[18].Button, 8, 1);
            // Gray BoxViews fill the cells left empty at the ends of the shorter middle and bottom
            // rows.
            row2.Children.Add(new BoxView {BackgroundColor = Color.Gray}, 9, 1);
            row2.Children.Add(Alphabet[19].Button, 0, 2);
            row2.Children.Add(Alphabet[20].Button, 1, 2);
            row2.Children.Add(Alphabet[21].Button, 2, 2);
            row2.Children.Add(Alphabet[22].Button, 3, 2);
            row2.Children.Add(Alphabet[23].Button, 4, 2);
            row2.Children.Add(Alphabet[24].Button, 5, 2);
            row2.Children.Add(Alphabet[25].Button, 6, 2);
            row2.Children.Add(new BoxView {BackgroundColor = Color.Gray}, 7, 2);
            row2.Children.Add(new BoxView {BackgroundColor = Color.Gray}, 8, 2);
            row2.Children.Add(new BoxView {BackgroundColor = Color.Gray}, 9, 2);

            // Each pad grid is wrapped in its own StackLayout so a whole pad can be swapped into
            // FxKB as one child.
            foreach (Grid r in rows) {
                FunctionLayouts.Add(new StackLayout {
                    Children = {r}
                });
            }


            // Navigation bar
            Grid navBar = new Grid {
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            // Two equal columns, one per navigation key.
            navBar.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
            navBar.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});

            // ExprContent "FX0" selects FunctionLayouts[0] and "FX1" selects FunctionLayouts[1].
            Navig.Add(new ButtonCalc("FX0", "Scientific", (Style) Resources["kbButton"]));
            Navig.Add(new ButtonCalc("FX1", "QWERTY", (Style) Resources["kbButton"]));

            navBar.Children.Add(Navig[0].Button, 0, 0);
            navBar.Children.Add(Navig[1].Button, 1, 0);


            // Digits, operators, functions and letters all share ButtonChar_Clicked, which
            // includes the del, clr and execute keys held in Operators.
            foreach (ButtonCalc b in Numbers) {
                b.Button.Clicked += ButtonChar_Clicked;
            }

            foreach (ButtonCalc b in Operators) {
                b.Button.Clicked += ButtonChar_Clicked;
            }

            foreach (ButtonCalc b in Functions) {
                b.Button.Clicked += ButtonChar_Clicked;
            }

            // Navigation keys switch pads instead of editing text.
            foreach (ButtonCalc b in Navig) {
                b.Button.Clicked += KeyboardAction_Clicked;
            }

            foreach (ButtonCalc b in Alphabet) {
                b.Button.Clicked += ButtonChar_Clicked;
            }

            // The cursor keys are not in any list wired above, so they reach only
            // ButtonMoveCursor_Clicked.
            Cursors[0].Button.Clicked += ButtonMoveCursor_Clicked;
            Cursors[1].Button.Clicked += ButtonMoveCursor_Clicked;

            // Root layout handed to the page; its children are read by index through FxKB and
            // MainKB.
            Display = new StackLayout {
                MinimumHeightRequest = 600,
            };

            // Child 0 is this initially empty StackLayout, the slot that FxKB returns.
            Display.Children.Add(new StackLayout {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = 0,
                Padding = 0
            });

            // Child 1 is the navigation bar and child 2 the main keypad, matching the index read
            // by MainKB.
            Display.Children.Add(navBar);
            Display.Children.Add(keyboard);
            // Shows the scientific pad at start; this must run after the children are added
            // because FxKB reads Display.Children[0].
            FxKB.Children.Add(FunctionLayouts[0]);
        }

        /// <summary>
        /// Finds the ButtonCalc behind the pressed button and acts on its ExprContent rather than
        /// on the visible label, so function keys insert their token text, not their caption.
        /// </summary>
        private void ButtonChar_Clicked(Object sender, EventArgs e) {
            Button button = sender as Button;
            ButtonCalc parent = GetParentFromButton(button);
            String content = parent.ExprContent;

            switch (content) {
                case delStr:
                    RemoveChar();
                    break;
                case clrStr:
                    ClearEntry();
                    break;
                // The execute key leaves the text and cursor unchanged in this handler.
                case exeStr:
                    break;
                default:
                    // Any other content is inserted at Cursor by EnterChar.
                    EnterChar(content);
                    break;
            }
        }

        /// <summary>
        /// Moves Cursor one character, or a whole function header at once so the cursor never stops
        /// inside "{ABC,".
        /// </summary>
        private void ButtonMoveCursor_Clicked(Object sender, EventArgs e) {
            Button button = sender as Button;
            int move = 0;
            // The pattern matches exactly five characters and is tested on five-character slices,
            // so a match means the slice is a complete header.
            Regex functionHeader = new Regex("{[A-Z]{3},");

            if (button.Text == "<") {
                // With text "{SQR,4}" and Cursor 5, the five characters before the cursor are
                // "{SQR,", so the move is -5 and Cursor becomes 0.
                if (Cursor >= 5 && functionHeader.IsMatch(Typing.Text.Substring(Cursor - 5, 5))) {
                    move = -5;
                }
                else {
                    move = -1;
                }
            }
            else if (button.Text == ">") {
                // With text "{SQR,4}" and Cursor 0, 0 + 5 < 7 and the slice from the cursor is
                // "{SQR,", so the move is +5 and the cursor lands just inside the first slot.
                if (Cursor + 5 < ExprLen && functionHeader.IsMatch(Typing.Text.Substring(Cursor, 5))) {
                    move = 5;
                }
                else {
                    move = 1;
                }
            }

            // A text other than "<" or ">" leaves move at 0; UpdateCursor still clamps Cursor to
            // the current text.
            UpdateCursor(move, Typing.Text);
        }

        /// <summary>
        /// Swaps the pad shown in FxKB according to the navigation key's "FX" number.
        /// </summary>
        private void KeyboardAction_Clicked(Object sender, EventArgs e) {
            Button button = sender as Button;
            ButtonCalc parent = GetParentFromButton(button);
            String content = parent.ExprContent;

            if (content.Contains("FX")) {
                // "FX1" becomes "1" and parses to 1; x has to be 0 or 1, the two entries in
                // FunctionLayouts.
                int x = Int32.Parse(content.Replace("FX", ""));

                // Removing the current pad first keeps a single pad inside FxKB.
                if (FxKB.Children.Count > 0) {
                    FxKB.Children.RemoveAt(0);
                }

                FxKB.Children.Add(FunctionLayouts[x]);
            }
          
        }

        private void ActivateKeyboard(String name) {
        }


        /// <summary>
        /// Inserts c at Cursor; for a function token it also pulls the group just before the cursor
        /// into the token's first slot. Always returns true.
        /// </summary>
        private bool EnterChar(String c) {
            // Default result: c placed at Cursor with nothing else changed, used whenever c is not
            // a function or no group precedes the cursor.
            String newText = Typing.Text.Insert(Cursor, c);
            int move = 0;

            if (IsFunction(c)) {
                string textBeforeCursor = Typing.Text.Substring(0, Cursor);
                string textAfterCursor = "";
                if (Cursor < ExprLen) {
                    textAfterCursor = Typing.Text.Substring(Cursor);
                }

                // GroupEnd's result is treated as a suffix of the text before the cursor; an empty
                // string means there is nothing to wrap.
                string groupBeforeCursor = GroupEnd(textBeforeCursor);
                if (groupBeforeCursor != "") {
                    // tokenHeader is the five-character header, and tokenRest is what remains once
                    // it is removed, such as "}" for "{SQR,}" or ",}" for "{FRA,,}".
                    string tokenHeader = c.Substring(0, 5);
                    string tokenRest = c.Replace(tokenHeader, "");
                    string tokenWithGroup =
                        tokenHeader + groupBeforeCursor + tokenRest;
                    // Trims the group off the text before the cursor and appends the token with
                    // the group in its first slot. For "3+12" with Cursor 4, if GroupEnd returns
                    // "12", the result is "3+{SQR,12}".
                    string textUpToToken = textBeforeCursor.Remove(textBeforeCursor.Length - groupBeforeCursor.Length);
                    textUpToToken += tokenWithGroup;
                    newText = textUpToToken + textAfterCursor;
                }

                // A move of 5 puts the cursor just past the header: with no group it sits in the
                // empty first slot, and in the "3+12" example Cursor goes from 4 to 9, just after
                // "12" and before "}".
                move = 5;
            }
            else {
                // Plain text moves the cursor past everything inserted, such as 1 for a digit.
                move = c.Length;
            }


            // UpdateCursor clamps against newText, so it has to get the new text before
            // Typing.Text is replaced.
            UpdateCursor(move, newText);
            Typing.Text = newText;
            return true;
        }

        /// <summary>
        /// Deletes backwards from Cursor: a whole group when the cursor follows "}", a whole
        /// function when it follows a header, otherwise one character. Always returns true.
        /// </summary>
        private bool RemoveChar() {
            // With empty text or Cursor at 0 there is nothing before the cursor, so the text is
            // left unchanged.
            if (Typing.Text != "" && Cursor > 0) {
                // Delete paths
                if (Cursor >= 5) {
                    int move = 0;

                    // A closing brace before the cursor is checked first, so a function just ended
                    // is removed as a whole, not one character at a time.
                    if (Typing.Text.Substring(Cursor - 1, 1) == "}") { // Delete by brace
                        move = -1;
                    }
                    else if (IsFunction(Typing.Text.Substring(Cursor - 5, 5))) { // Within a function
                        move = -5;
                    }

                    if (move != 0) {
                        string newText = "";
                        int start = 0;
                        string innermostExpr = "";
                        string exprCopy = "";
                        // Brace case: the group ending at the cursor is removed and the cursor
                        // moves back by its length. For "2+{SQR,4}" with Cursor 9, if GroupEnd
                        // returns "{SQR,4}", start is 2 and Cursor becomes 2.
                        if (move == -1) {
                            exprCopy = Typing.Text.Substring(0, Cursor);
                            innermostExpr = GroupEnd(exprCopy);
                            start = exprCopy.Length - innermostExpr.Length;
                            move = -(innermostExpr.Length);
                        }
                        else if (move == -5) {
                            exprCopy = Typing.Text.Substring(Cursor - 5);
                            innermostExpr = GroupBeg(exprCopy);
                            start = Cursor - 5;
                        }

                        // The span of innermostExpr.Length characters from start goes to
                        // Str.ReplaceString with an empty replacement.
                        newText = Str.ReplaceString(Typing.Text, "", start, innermostExpr.Length);
                        UpdateCursor(move, newText);
                        Typing.Text = newText;
                        return true;
                    }
                }

                // A comma before the cursor is never deleted alone, so the slot separators inside
                // a function stay in place; in that case both text and cursor are unchanged.
                if (Typing.Text.Substring(Cursor - 1, 1) != ",") {
                    string newText = Typing.Text.Remove(Cursor - 1, 1);
                    UpdateCursor(-1, newText);
                    Typing.Text = newText;
                }
            }

            return true;
        }

        /// <summary>
        /// Puts Cursor back to 0 before emptying the text, so it is never left past the end.
        /// </summary>
        public void ClearEntry() {
            ResetCursor();
            Expr = "";
        }

        /// <summary>
        /// Adds move to Cursor, then clamps it to the range 0 to updtext.Length. For Cursor 3 and
        /// move -5 the result is 0; for Cursor 6 and move 5 with a length of 8 the result is 8.
        /// </summary>
        public void UpdateCursor(int move, string updtext) {
            Cursor += move;

            int len = updtext.Length;
            if (Cursor > len) {
                Cursor = len;
            }
            else if (Cursor < 0) {
                Cursor = 0;
            }
        }


        public void ResetCursor() {
            Cursor = 0;
        }

        /// <summary>
        /// True only when expr begins with "{", three capital letters and ","; the "^" anchor means
        /// a header later in the string does not count.
        /// </summary>
        bool IsFunction(String expr) {
            Regex regex = new Regex("^{[A-Z]{3},");

            if (!regex.IsMatch(expr)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Callers treat the returned string as a trailing part of expr and remove that many
        /// characters from its end.
        /// </summary>
        String GroupEnd(string expr) {
            return Str.LastMathGroup(expr);
        }

        /// <summary>
        /// The caller uses only the length of the returned string, as the number of characters to
        /// delete starting at the beginning of expr.
        /// </summary>
        String GroupBeg(string expr) {
            return Str.FirstMathGroup(expr);
        }


        /// <summary>
        /// Looks up the ButtonCalc owning btn by checking Numbers, Operators, Functions, Cursors,
        /// Navig and Alphabet in that order and returning the first match.
        /// </summary>
        ButtonCalc GetParentFromButton(Button btn) {
            foreach (ButtonCalc key in Numbers) {
                if (btn.Equals(key.Button)) {
                    return key;
                }
            }

            foreach (ButtonCalc key in Operators) {
                if (btn.Equals(key.Button)) {
                    return key;
                }
            }

            foreach (ButtonCalc key in Functions) {
                if (btn.Equals(key.Button)) {
                    return key;
                }
            }

            foreach (ButtonCalc key in Cursors) {
                if (btn.Equals(key.Button)) {
                    return key;
                }
            }

            foreach (ButtonCalc key in Navig) {
                if (btn.Equals(key.Button)) {
                    return key;
                }
            }

            foreach (ButtonCalc key in Alphabet) {
                if (btn.Equals(key.Button)) {
                    return key;
                }
            }

            // Reached only for a button not in any list; the click handlers use the result
            // directly, so every button they are wired to must be in one of these lists.
            return null;
        }
    }
}
