/*
 * Locates controls and B1 data sources in an ASP.NET control tree, and formats B1 date strings for
 * display. FindSingleControl flattens the tree through the recursive GetDescendantControls and
 * picks the first user control whose type name matches a pattern. GetB1DataSourceFromControl
 * either asks a B1BasePage directly or falls back to the recursive FindDataSourceControl walk,
 * which starts at the master page when one exists. Both lookups throw B1ClientEnablerException
 * rather than returning null, so callers can use the result directly. ChangeB1DateToString stands
 * apart from the lookups and catches every exception itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Xml.XPath;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UI;
using System.Text.RegularExpressions;

namespace B1ClientEnabler.Core.UI
{
    public class B1ControlUtility
    {
        #region Helpers
        /// <summary>
        /// Helper method to navigate the control tree and collect all descendant controls
        /// <ul>
        /// <li>Navigate nested controls within nested controls.</li>
        /// </ul>
        /// </summary>
        /// <param name="parentControl">Parent of control tree</param>
        /// <returns>ArrayList</returns>
        private static ArrayList GetDescendantControls(Control parentControl)
        {
            ArrayList descendantControls = new ArrayList();

            // A leaf control returns an empty list, which ends the recursion.
            if (parentControl.HasControls())
            {
                // All direct children go in first and their descendants are appended after them.
                // For children A and B, where A holds A1, the result is [A, B, A1], so the first
                // level always comes before anything deeper.
                descendantControls.AddRange(parentControl.Controls);

                foreach (Control sibling in parentControl.Controls)
                {
                    ArrayList siblingDescendants = GetDescendantControls(sibling);

                    if (siblingDescendants.Count > 0)
                    {
                        descendantControls.AddRange(siblingDescendants);
                    }
                }
            }

            return descendantControls;
        }
        #endregion

        #region Public helper methods

        /// <summary>
        /// A helper method to find a generic user control (that doesn't inherit from B1UserControl)
        /// </summary>
        /// <param name="parentControl">Parent control</param>
        /// <param name="pattern">Pattern to look for</param>
        /// <returns>User control</returns>
        /// <exception cref="B1ClientEnablerException">If no matching control is found
        /// </exception>
        public static Control FindSingleControl(Control parentControl, String pattern)
        {
            ArrayList controlList = GetDescendantControls(parentControl);
            ArrayList result = new ArrayList();

            foreach (Control c in controlList)
            {
                // ToString on a control returns its type name. User controls compiled from .ascx
                // files get type names ending in _ascx, which the match below relies on.
                String id = c.ToString();
                // The pattern is lowercased and anchored to the _ascx suffix, so a pattern of
                // Header matches a type name ending in header_ascx. The pattern is used as a
                // regular expression, so any metacharacters in it keep their regex meaning.
                Regex regex = new Regex(pattern.ToLower() + "_ascx$");

                if (id != null &&
                    regex.IsMatch(id))
                {
                    result.Add(c);
                    // Only the first match in GetDescendantControls order is kept.
                    break;
                }
            }
            if (result.Count == 0)
            {
                throw new B1ClientEnablerException(
                   "No matching usercontrol found on page. Please check usercontrolID.");
            }
            return (Control)result[0];

        }

        /// <summary>
        /// Looks for a control with the given ID by calling FindControl at each level and recursing
        /// into certain containers, returning the first hit or null.
        /// </summary>
        public static Control FindDataSourceControl(Control parentControl, String pattern)
        {
            // On a page with a master, the search starts at the master, because the master's
            // control tree holds the page's content placeholders.
            if (parentControl is Page)
            {
                Page thisPage = (Page)parentControl;
                if (thisPage.Master != null)
                {
                    parentControl = thisPage.Master;
                }
            }
            // FindControl looks only inside the current naming container, hence the recursion
            // below. A control found under this ID must be a B1DataSource, or the cast throws
            // InvalidCastException.
            B1DataSource testDataSource = (B1DataSource)parentControl.FindControl(pattern);
            if (testDataSource == null)
            {
                foreach (Control c in parentControl.Controls)
                {
                    // Only user controls, content placeholders and forms are descended into. A
                    // data source nested inside any other kind of control is not reached by this
                    // walk.
                    if (c is UserControl || c is System.Web.UI.WebControls.ContentPlaceHolder || c is System.Web.UI.HtmlControls.HtmlForm)
                    {
                        testDataSource = (B1DataSource)FindDataSourceControl(c, pattern);

                        if (testDataSource != null)
                        {
                            break;
                        }
                    }
                }
            }
            return testDataSource;
        }


        /// <summary>
        /// Resolves a data source by ID and throws B1ClientEnablerException when none is found, so
        /// the result is never null.
        /// </summary>
        public static B1DataSource GetB1DataSourceFromControl(Control parentControl, string userControlID, string dataSourceID)
        {
            B1DataSource dataSource = null;

            // A B1BasePage resolves the ID itself through GetB1DataSource, while any other control
            // falls back to the tree search.
            if (parentControl is B1BasePage)
            {
                dataSource = ((B1BasePage)parentControl).GetB1DataSource(dataSourceID);
            }
            else
            {
                dataSource = (B1DataSource)FindDataSourceControl(parentControl, dataSourceID);
            }

            if (dataSource == null)
            {
                throw new B1ClientEnablerException(
                   "No matching DataSource found on page. Please check dataSourceID.");
            }

            return dataSource;
        }
        

        /// <summary>
        /// Reads the first eight characters as yyyyMMdd and returns the date in the current
        /// culture's short date format. Any characters after the eighth are ignored.
        /// </summary>
        public static string ChangeB1DateToString(string b1Date)
        {
            try
            {
                string sourceDateString = b1Date;
                int year = Convert.ToInt32(sourceDateString.Substring(0, 4));
                int month = Convert.ToInt32(sourceDateString.Substring(4, 2));
                int day = Convert.ToInt32(sourceDateString.Substring(6, 2));

                // A part out of range, such as month 13 or day 32, makes this constructor throw. A
                // string shorter than eight characters, or with non-digit parts, throws earlier in
                // Substring or Convert.ToInt32. Every such case, null input included, lands in the
                // catch, which returns the input as given.
                DateTime dt = new DateTime(year, month, day);

                return dt.ToShortDateString();
            }
            catch
            {
                // Not all control values are dates, so ignore these codes!
                return b1Date;

            }

        }
        #endregion
    }
}
