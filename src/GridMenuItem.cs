/*
 * Table widget for menus that stores a jagged array of cells and draws it row by row, with
 * optional background bands and decorative caps above and below. Setting NumRows or NumColumns
 * rebuilds the whole grid through SetupNewGrid, so contents, colors and alignment must be filled
 * in after the size is set. The row and column helpers then style cells in place. Draw lays rows
 * out evenly over Height and columns by ColumnWidths. It temporarily changes the global font scale
 * and the menu's slide and fade types, and restores them at the end.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    public class GridMenuItem : GUIObject
    {
        /// <summary>
        /// The cap textures are loaded when the item is constructed.
        /// </summary>
        Texture2D m_BottomNub = ContentCacher.GetTexture("GUI/tableBottom");
        Texture2D m_TopNub = ContentCacher.GetTexture("GUI/tableTop");

        // A Cell is a drawable data string 
        public class Cell
        {
            public AlignmentType Alignment = AlignmentType.Left;
            public String Contents = "";
            public Color Color = Color.White;
            public SpriteFont Font = GameScreen.smallFont;
            public Color BackColor = Color.Transparent;
        }

        // Font scale for table contents
        public float FontScale = 1.0f;

        // Color for the headings
        public Color HeadingColor = Color.White;

        // Color for the text other than headings
        public Color ContentColor = Color.Black;

        // Table cells
        [XmlIgnore()]
        public Cell[][] Cells = null;

        // List of column widths
        public float[] ColumnWidths = new float[15];

        /// <summary>
        /// Extra vertical shift added to the top cap's position in Draw.
        /// </summary>
        public float TopNubOffset = 0;

        // Column count kept for a grid that has no rows yet
        int m_NumColumns = 0;

        // # of rows
        public int NumRows
        {
            get
            {
                if (Cells == null)
                {
                    return 0;
                }
                return Cells.Length;
            }

            set
            {
                // Rebuilds the grid, so all existing cell contents and styling are lost.
                SetupNewGrid(value, NumColumns);
            }
        }

        public void SetFont(SpriteFont font)
        {
            for (int i = 0; i < NumRows; i++)
            {
                for (int j = 0; j < NumColumns; j++)
                {
                    Cells[i][j].Font = font;
                }
            }
        }


        // # of columns
        public int NumColumns
        {
            get
            {
                // With no rows there is no cell array to measure, so the count last passed to
                // SetupNewGrid is returned.
                if (Cells == null || Cells.Length == 0)
                {
                    return m_NumColumns;
                }
                return Cells[0].Length;
            }

            set
            {
                SetupNewGrid(NumRows, value);
            }
        }

        //Called whent amenuitem is chagned, makes a new 
        public void SetupNewGrid(int numrows, int numcolumns)
        {
            // Row 0 is treated as the heading and gets HeadingColor, while all other rows get
            // ContentColor. Both colors are read only at build time, so changing them later does
            // not restyle existing cells.
            Cells = new Cell[numrows][];
            m_NumColumns = numcolumns;

            for (int j = 0; j < numrows; j++)
            {
                Cells[j] = new Cell[numcolumns];
                for (int i = 0; i < numcolumns; i++)
                {
                    Cells[j][i] = new Cell();

                    if (j == 0)
                    {
                        Cells[j][i].Color = HeadingColor;
                    }
                    else
                    {
                        Cells[j][i].Color = ContentColor;
                    }
                }
            }
        }

        // Sets an entire row using the passed object and .ToString()
        public void SetRowContents(int rowNum, params object[] list)
        {
            // Fills from column 0 using ToString on each argument; more arguments than columns
            // throw an index error, and fewer leave the remaining cells unchanged.
            for (int i = 0; i < list.Length; i++)
            {
                Cells[rowNum][i].Contents = list[i].ToString();
            }
        }

        // Sets an entire row using strings
        public void SetRowContents(int rowNum, string[] str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                Cells[rowNum][i].Contents = str[i];
            }
        }

        // This allows you to change just the color of a row in the menu
        public void SetRowColor(int rowNum, Color clr)
        {
            for (int i = 0; i < NumColumns; i++)
            {
                Cells[rowNum][i].Color = clr;
            }
        }

        public void SetRowBackColor(int rowNum, Color clr)
        {
            for (int i = 0; i < NumColumns; i++)
            {
                Cells[rowNum][i].BackColor = clr;
            }
        }

        public void SetColumnAlignment(int colNum, AlignmentType alignment)
        {
            for (int row = 0; row < NumRows; row++)
            {
                Cells[row][colNum].Alignment = alignment;
            }
        }

        public void SetColumnBackColor(int col, Color clr)
        {
            for (int row = 0; row < NumRows; row++)
            {
                Cells[row][col].BackColor = clr;
            }
        }

        public void SetColumnColor(int col, Color clr)
        {
            for (int row = 0; row < NumRows; row++)
            {
                Cells[row][col].Color = clr;
            }
        }

        public void SetColumnBackColor(int col, Color clr, Color clrOdd)
        {
            for (int row = 0; row < NumRows; row++)
            {
                // Even rows, including the heading row 0, take clr and odd rows take clrOdd.
                if (row % 2 == 0)
                {
                    Cells[row][col].BackColor = clr;
                }
                else
                {
                    Cells[row][col].BackColor = clrOdd;
                }
            }
        }


        public override bool IsSelectable
        {
            get
            {
                return false;
            }
        }

        // Draws the whole grid onto the specified menu
        public override void Draw(GameScreen menu)
        {
            menu.CurrentSlideType = SlideType;
            menu.CurrentFadeType = FadeType;
            base.Draw(menu);
            // Rows split Height evenly and y tracks each row's vertical centre: with Height 0.5
            // and 5 rows each row is 0.1 tall and the first is centred on Top.
            float rowHeight = 1.0f / NumRows;
            float y = Top;
            float nubHeight = 0.02f;

            float x = Left;
            float origY = Top;
            Graphics.FontScale = FontScale;
            // Draw each Cell in the table
            for (int row = 0; row < NumRows; row++)
            {
                x = Left;
                for (int col = 0; col < NumColumns; col++)
                {
                    Cell currCell = Cells[row][col];
                    // origY ends up at the centre of the last row that has a visible background,
                    // which later places the bottom cap.
                    if (currCell.BackColor.A != 0)
                    {
                        origY = y;
                    }
                    // The background rectangle is drawn for every cell, spanning half a row above
                    // and below the centre y; a BackColor with zero alpha leaves nothing visible.
                    menu.DrawTexture(GUIObject.BlankTexture, x, y - (rowHeight * Height) / 2, ColumnWidths[col] * Width, (rowHeight * Height), currCell.BackColor);
                    if (currCell.Alignment == AlignmentType.Left)
                    {
                        menu.DrawString(currCell.Contents, x, y, currCell.Font, currCell.Color);
                    }
                    else if (currCell.Alignment == AlignmentType.Right)
                    {
                        // Right-aligned text is anchored at the column's right edge, and centred
                        // text at its midpoint.
                        menu.DrawRightJustifiedString(currCell.Contents, x + ColumnWidths[col] * Width, y, currCell.Font, currCell.Color);
                    }
                    else
                    {
                        menu.DrawCenteredString(currCell.Contents, x + (ColumnWidths[col] * Width) / 2, y, currCell.Font, currCell.Color);
                    }
                    // ColumnWidths are fractions of Width, so x ends at Left plus the summed
                    // widths of the columns in use.
                    x += ColumnWidths[col] * Width;
                }

                y += rowHeight * Height;
            }
            //Draw the fancy nubs on teh top and bottom;

            y = origY + (rowHeight * Height);
            // The net result is origY plus half a row, which is the bottom edge of the last banded
            // row.
            y -= (rowHeight * Height) / 2;
            // Both caps span the drawn table width and are 1/32 of it tall; e.g. a width of 0.64
            // gives caps 0.02 high.
            nubHeight = ((x - Left) / 32);
            if (NumRows > 0 && NumColumns > 0)
            {
                // Both caps are tinted with the heading cell's background color; the guard also
                // keeps Cells[0][0] from being read on an empty grid.
                menu.DrawTexture(m_BottomNub, Left, y, (x - Left), nubHeight, Cells[0][0].BackColor);
                menu.DrawTexture(m_TopNub, Left, Top - nubHeight + TopNubOffset - (rowHeight * Height) / 2, (x - Left), nubHeight, Cells[0][0].BackColor);
            }
            // Restores the shared font scale and the default slide and fade so that later drawing
            // is unaffected.
            Graphics.FontScale = 1.0f;
            menu.CurrentFadeType = GUIObject.FadeTypes.DefaultValue;
            menu.CurrentSlideType = GUIObject.SlideTypes.DefaultValue;
        }
    }
}
