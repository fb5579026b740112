/*
 * Builds the HTML for a related-information panel: a lookup category with a search box and a grid
 * of results, followed by a tips category when one is present. The constructor picks the
 * LookupList and TipsCategory out of the context items. GetContextHtml then creates a Grid from
 * the lookup list and joins fixed markup with values from the list, the context and the grid. It
 * logs the finished HTML as a trace, or any exception as an error, through the grid's options
 * before rethrowing.
 */
namespace ISVLookup
{
    using System;
    using System.Text;
    using ISVLookup.RelatedInformationService3;

    public class RelatedInformationBuilder
    {
        private Context _context;
        private LookupList _lookupList = null;
        private TipsCategory _tipsCategory = null;
        private string _formXml;
        private string _formSubmitId;
        private string _additionalParams;
        private System.Web.HttpServerUtility _server;

        public RelatedInformationBuilder(Context context, string formXml, string formSubmitId, System.Web.HttpServerUtility server, string additionalParams)
        {
            _context = context;
            _formXml = formXml;
            _formSubmitId = formSubmitId;
            _additionalParams = additionalParams;
            _server = server;

            // Loop through the context items.
            if (_context.Items != null)
            {
                // If several items of one type are present, the last one wins; items of other
                // types are ignored.
                foreach (object item in _context.Items)
                {
                    if (item is LookupList)
                        _lookupList = (LookupList)item;

                    if (item is TipsCategory)
                        _tipsCategory = (TipsCategory)item;
                }
            }
        }

        /// <summary>
        /// Dereferences _lookupList without a check, so it must only be called after GetContextHtml
        /// has confirmed the list is present.
        /// </summary>
        private string GetHeader()
        {
            System.Text.StringBuilder headerBuilder = new StringBuilder();

            headerBuilder.Append(@"        <tr class=""CategoryHeading"">");
            // The category id is reused in the SectionHeadingTD, SectionImage, Section and
            // CategoryData ids, so this one value ties the heading, its image and the body
            // together.
            headerBuilder.AppendFormat(@"     <td id=""{0}SectionHeadingTD"">", _lookupList.CategoryId);
            headerBuilder.Append(@"              <table cellpadding=""0"" cellspacing=""0"">");
            headerBuilder.Append(@"                 <tr>");
            headerBuilder.AppendFormat(@"              <td class=""CategoryHeadingText"">{0}</td>", _lookupList.DisplayName);
            headerBuilder.AppendFormat(@"              <td class=""CategoryHeadingImage""><img src=""/_imgs/up.gif"" CategoryId=""{0}"" id=""SectionImage{0}""></td>", _lookupList.CategoryId);
            headerBuilder.Append(@"                 </tr>");
            headerBuilder.Append(@"              </table>");
            headerBuilder.Append(@"           </td>");
            headerBuilder.Append(@"        </tr>");

            return headerBuilder.ToString();
        }

        public string GetContextHtml()
        {
            // Without a LookupList item there is nothing to search, so a plain message is
            // returned instead of markup, before the Grid that reads the LookupList is created.
            if (_lookupList == null)
                return "Invalid parameters passed.";

            // Create the Grid class.
            Grid grid = new Grid(_context, _lookupList, _server, _formSubmitId, _additionalParams);

            // The Grid is created before this try, so an exception from its constructor is neither
            // traced nor logged here.
            try
            {
                // Create a string to contain the Html.
                System.Text.StringBuilder data = new System.Text.StringBuilder();

                // One span of class Context wraps everything: the lookup table and, when present,
                // the tips table after it.
                data.Append(@"        <span class=""Context"">");
                // The outer table's ID is also the category id, matching its CategoryId attribute.
                data.AppendFormat(@"     <table cellpadding=""0"" cellspacing=""0"" class=""Category"" CategoryId=""{0}"" ContextId=""{1}"" ID=""{0}"">", _lookupList.CategoryId, _context.ControlId);
                data.Append(GetHeader());

                // Start the body.
                data.AppendFormat(@"        <tr id=""Section{0}"">", _lookupList.CategoryId);
                data.Append(@"                 <td class=""CategoryBody"">");
                // The div id CategoryData plus the category id is the same name the onkeydown and
                // onclick handlers below call methods on, so the two must change together.
                data.AppendFormat(@"              <div id=""CategoryData{0}"" class=""{1}"" ContextId=""{2}"" CategoryId=""{0}"">", _lookupList.CategoryId, _lookupList.CssClass, _context.ContextId);
                data.Append(@"                       <table cellpadding=""0"" cellspacing=""0"" class=""CategorySearch"" style=""padding-left: 4px; padding-right: 4px; padding-top: 4px;"">");
                data.Append(@"                          <tr>");
                data.Append(@"                             <td>");
                data.Append(@"                                <table width=""100%"" cellpadding=""0"" cellspacing=""0"">");
                data.Append(@"                                   <tr>");
                // The label text comes from the grid's message lookup under the "SearchFor" id.
                data.AppendFormat(@"                                <td valign=""top"" nowrap><b>{0}</b>&nbsp;</td>", grid.GridMessage("SearchFor"));
                data.Append(@"                                      <td style=""width: 100%; text-align: left;"">");
                // The hidden selObjects input carries the lookup list's object type, while the
                // visible text is the display name from the grid's metadata.
                data.AppendFormat(@"                                   <input type=""hidden"" id=""selObjects"" value=""{0}"">{1}", _lookupList.ObjectType, grid.Metadata.DisplayName);
                data.Append(@"                                      </td>");
                data.Append(@"                                   </tr>");
                data.Append(@"                                </table>");
                data.Append(@"                             </td>");
                data.Append(@"                          </tr>");
                data.Append(@"                          <tr>");
                data.Append(@"                             <td>");
                data.Append(@"                                <table width=""100%"" cellpadding=""0"" cellspacing=""0"" style=""border-bottom: solid 1px #466094; margin-bottom: 2px; padding-bottom: 2px;"">");
                data.Append(@"                                   <tr>");
                data.Append(@"                                      <td style=""width: 100%;"">");
                // The search box and the Go button share the context's tab index. Each key press
                // in the box calls findValueKeyDown on the category's data object.
                data.AppendFormat(@"                                   <input maxlength=""100"" type=""text"" id=""findValue"" style=""width: 100%; font-size: 11px; border: 1px solid #6489D4;"" onkeydown=""CategoryData{0}.findValueKeyDown()"" tabindex=""{1}"">", _lookupList.CategoryId, _context.TabIndex);
                data.Append(@"                                      </td>");
                data.Append(@"                                      <td>");
                // Both the tooltip and the caption come from the grid's "Search" button entry.
                data.AppendFormat(@"                                   <button style=""margin-left: 4px; width: auto;"" id=""btnGo"" onclick=""CategoryData{0}.search()"" tabindex=""{1}"" title=""{2}"">{3}</button>", _lookupList.CategoryId, _context.TabIndex, grid.GetButtonTitle("Search"), grid.GetButtonValue("Search"));
                data.Append(@"                                      </td>");
                data.Append(@"                                   </tr>");
                data.Append(@"                                </table>");
                data.Append(@"                             </td>");
                data.Append(@"                          </tr>");
                data.Append(@"                       </table>");

                // Create the grid.
                {
                    data.Append(@"                       <table cellpadding=""0"" cellspacing=""0"" style=""padding: 2px;"">");
                    data.Append(@"                          <tr>");
                    data.Append(@"                             <td>");
                    // These nested tables and divs carry the grid CSS classes gridArea,
                    // gdDataBodyEx and gdDataAreaEx, so their layout depends on those style rules.
                    data.Append(@"                                <table cellspacing=""0"" cellpadding=""0"" id=""Category_Lookup_grid"" class=""gridControlEx gridArea"">");
                    data.Append(@"                                   <tr>");
                    data.Append(@"                                      <td>");
                    data.Append(@"                                         <div style=""height: 99.9%;"">");
                    data.Append(@"                                            <table cellspacing=""0"" cellpadding=""0"" class=""gridArea"">");
                    data.Append(@"								<tr height=""100%"" valign=""top"">");
                    data.Append(@"									<td>");
                    data.Append(@"										<div id=""divDataBody"" class=""gdDataBodyEx"">");
                    data.Append(@"											<table cellspacing=""0"" cellpadding=""0"" class=""gridArea"">");
                    data.Append(@"												<tr>");
                    data.Append(@"													<td id=""tdDataArea"">");
                    // The scroll threshold from Options is written as an attribute on the data
                    // area, where client code can read it.
                    data.AppendFormat(@"												<div id=""divDataArea"" class=""gdDataAreaEx"" MaxRowsBeforeScroll=""{0}"">", grid.Options.MaxRowsBeforeScroll);
                    // oname carries the entity's object type code. morerecords is "1" or "0" from
                    // HasMoreRecords as it stands at this point, before the rows on the next line
                    // are produced.
                    data.AppendFormat(@"													<table id=""gridBodyTable"" tabindex=""0"" cellspacing=""0"" cellpadding=""1"" class=""gridData"" oname=""{0}"" morerecords=""{1}"">", grid.Metadata.ObjectTypeCode, grid.GridParams.HasMoreRecords ? "1" : "0");
                    // Rows come from the assistant variant of the grid's row builder, matching the
                    // assistant status bar added below.
                    data.Append(grid.GetAssistantDataRows());
                    data.Append(@"													</table>");
                    data.Append(@"												</div>");
                    data.Append(@"											</td>");
                    data.Append(@"										</tr>");
                    data.Append(@"									</table>");
                    data.Append(@"								</div>");
                    data.Append(@"							</td>");
                    data.Append(@"						</tr>");
                    // The status bar row is appended after the data body row, inside the same grid
                    // table.
                    data.Append(grid.GetAssistantGridStatusBar());
                    data.Append(@"                                            </table>");
                    data.Append(@"                                         </div>");
                    // The props and params markup is placed inside the grid cell after the data
                    // table, so it is emitted together with the rendered grid.
                    data.Append(grid.GetGridProps());
                    data.Append(grid.GetGridParams());
                    data.Append(@"                                      </td>");
                    data.Append(@"                                   </tr>");
                    data.Append(@"                                   <iframe id=""exportFrame"" name=""exportFrame"" style=""display: none"" src=""/_root/Blank.aspx""></iframe>");
                    data.Append(@"                                </table>");
                    data.Append(@"                             </td>");
                    data.Append(@"                          </tr>");
                    data.Append(@"                       </table>");
                    data.Append(@"                    </div>");
                    data.Append(@"                 </td>");
                    data.Append(@"              </tr>");
                    // This closes the table opened at the start of the lookup category, so the
                    // tips table follows it as a sibling inside the span.
                    data.Append(@"           </table>");
                }

                // The tips section.
                if (_tipsCategory != null)
                {
                    // The tips category repeats the heading and body layout used for the lookup
                    // category, keyed by the tips category's own id.
                    data.AppendFormat(@"     <table cellpadding=""0"" cellspacing=""0"" class=""Category"" CategoryId=""{0}"" ContextId=""{1}"" id=""{0}"">", _tipsCategory.CategoryId, _context.ContextId);
                    data.Append(@"              <tr class=""CategoryHeading"">");
                    data.AppendFormat(@"           <td id=""{0}SectionHeadingTD"">", _tipsCategory.CategoryId);
                    data.Append(@"                    <table cellpadding=""0"" cellspacing=""0"">");
                    data.Append(@"                       <tr>");
                    // The heading text comes from the static Grid.Message, not from the instance
                    // GridMessage used above.
                    data.AppendFormat(@"                    <td class=""CategoryHeadingText"">{0}</td>", Grid.Message("Tips"));
                    data.Append(@"                          <td class=""CategoryHeadingImage"">");
                    data.AppendFormat(@"                       <img src=""/_imgs/up.gif"" CategoryId=""{0}"" id=""SectionImage{0}"">", _tipsCategory.CategoryId);
                    data.Append(@"                          </td>");
                    data.Append(@"                       </tr>");
                    data.Append(@"                    </table>");
                    data.Append(@"                 </td>");
                    data.Append(@"              </tr>");

                    // Start the body.
                    data.AppendFormat(@"        <tr id=""Section{0}"">", _tipsCategory.CategoryId);
                    data.Append(@"                 <td class=""CategoryBody"">");
                    data.AppendFormat(@"              <div id=""CategoryData{0}"" class=""CategoryData"" ContextId=""{1}"" CategoryId=""{0}"">", _tipsCategory.CategoryId, _context.ContextId);
                    data.AppendFormat(@"                 <div class=""CategoryDataArea"">{0}</div>", _tipsCategory.DisplayText);
                    data.Append(@"                    </div>");
                    data.Append(@"                 </td>");
                    data.Append(@"              </tr>");
                    data.Append(@"           </table>");
                }
                data.Append(@"        </span>");

                // Kept in one string so the same text is both traced and returned.
                string resultHtml = data.ToString();

                // Options can be null, in which case logging is skipped. The full HTML only
                // reaches the file when the log mode is All.
                if (grid.Options != null)
                {
                    grid.Options.LogTrace("RelatedInformationBuilder.GetContextHtml\r\n" + resultHtml);
                }
                return resultHtml;
            }
            catch (Exception ex)
            {
                if (grid.Options != null)
                {
                    grid.Options.LogError(ex);
                }
                // A bare throw rethrows the original exception with its stack trace, after it has
                // been logged.
                throw;
            }
        }
    }
}
