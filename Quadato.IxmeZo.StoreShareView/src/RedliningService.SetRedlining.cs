/*
 * Replaces a project's redlining placements with new ones built from a JSON array of redlining
 * objects. Existing placements are removed first under lockObject; then each object's items are
 * turned into placements by ConvertRedliningData, using a page scale fetched once per page.
 * Placements are grouped in memory, visible ones by page and hidden ones by redlining id and then
 * page. Only after all objects are parsed are the groups written through SetPlacements and
 * SetPlacementsForHiddenRedlining. Errors are reported through EplAssert rather than thrown.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Quadato.DorvaLix.Base;
using Quadato.DorvaLix.DataModel;
using Quadato.DorvaLix.DataModel.Graphics;
using Quadato.DorvaLix.DataModel.GraphicsBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Eplan.Redlining;

namespace Quadato.IxmeZo.StoreShareView
{
    partial class RedliningService
    {
        /// <summary>
        /// Removes the existing redlining placements from the given project and 
        /// creates a new placement for every object in the given list.
        /// </summary>
        /// <param name="jsonRedlinings">JSON-string containing the list of redlining data.</param>
        /// <param name="project">The project in which the redlining placements schould be replaced.</param>
        public void SetRedliningForProject(string jsonRedlinings, Project project)
        {
            // Only the removal runs inside the lock; parsing and writing the new placements happen
            // outside it.
            lock (lockObject)
            {
                XClSRedliningWrapper.RemovePlacements(project);
            }

            // Skip if list is empty
            if (String.IsNullOrEmpty(jsonRedlinings))
            {
                // Removal has already happened, so a null or empty string leaves the project with
                // no redlining placements.
                return;
            }

            try
            {
                // Called before any placement is built or written.
                XClSRedliningWrapper.ShowPlacements(true, 0);

                // Read once per call and passed, together with each page's scale, to every
                // ConvertRedliningData call.
                bool considerScale = XClSRedliningWrapper.IsScaleConsidered(project.DatabaseIdentifier);
                Dictionary<string, List<Placement>> placementsPerPage = new Dictionary<string, List<Placement>>();
                // Keyed by redlining id, then by page name, so each hidden redlining is written
                // page by page on its own.
                Dictionary<string, Dictionary<string, List<Placement>>> placementsOfPageForHiddenRedlining = new Dictionary<string, Dictionary<string, List<Placement>>>();
                // Caches page scales so each page is looked up at most once per call.
                Dictionary<string, double> pageScales = new Dictionary<string, double>();

                // Loop trough all given redlining objects and create a placement per object
                dynamic objects = JsonConvert.DeserializeObject(jsonRedlinings);
                foreach (dynamic objectData in objects)
                {
                    // Objects without items are skipped entirely; their id and hidden state are
                    // never read.
                    if (objectData.items != null)
                    {
                        string redliningId = (string)(objectData.id);
                        // Decided once per object, so all of its items land in the same group.
                        bool isHidden = shouldBeHidden(objectData);

                        foreach (dynamic item in objectData.items)
                        {
                            try
                            {
                                string pageName = (string)(item.pageName);
                                // Items lacking a graphic or a page name are skipped without any
                                // report.
                                if (item.graphic != null && !String.IsNullOrEmpty(pageName))
                                {
                                    double pageScale = 1;

                                    // Example: three items on the same page cause one GetPageScale
                                    // call, followed by two cache hits.
                                    if (!pageScales.TryGetValue(pageName, out pageScale))
                                    {
                                        pageScale = XClSRedliningWrapper.GetPageScale(project.DatabaseIdentifier, pageName);
                                        pageScales.Add(pageName, pageScale);
                                    }

                                    dynamic placements = ConvertRedliningData(item.graphic, project, pageScale, considerScale);

                                    // An item that converts to no placements adds no page entry,
                                    // so it triggers no write for that page.
                                    if (placements.Count > 0)
                                    {
                                        if (isHidden)
                                        {
                                            // Objects sharing an id are merged, so their
                                            // placements on the same page end up in one list.
                                            if (placementsOfPageForHiddenRedlining.ContainsKey(redliningId))
                                            {
                                                if (placementsOfPageForHiddenRedlining[redliningId].ContainsKey(pageName))
                                                {
                                                    placementsOfPageForHiddenRedlining[redliningId][pageName].AddRange(placements);
                                                }
                                                else
                                                {
                                                    placementsOfPageForHiddenRedlining[redliningId].Add(pageName, placements);
                                                }
                                            }
                                            else
                                            {
                                                Dictionary<string, List<Placement>> placementDictionaryForHiddenRedlining = new Dictionary<string, List<Placement>>();
                                                placementDictionaryForHiddenRedlining.Add(pageName, placements);
                                                placementsOfPageForHiddenRedlining.Add(redliningId, placementDictionaryForHiddenRedlining);
                                            }
                                        }
                                        else
                                        {
                                            if (placementsPerPage.ContainsKey(pageName))
                                            {
                                                placementsPerPage[pageName].AddRange(placements);
                                            }
                                            else
                                            {
                                                // The list returned by ConvertRedliningData becomes
                                                // the page's list, and later items on that page are
                                                // appended to it.
                                                placementsPerPage.Add(pageName, placements);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failing item is reported and skipped, and the loop continues
                                // with the next item.
                                EplAssert assert = new EplAssert();
                                assert.Assert(false, ex.Message);
                            }
                        }
                    }
                }

                // Visible placements are written only after every object is parsed, with one
                // SetPlacements call per page.
                foreach (KeyValuePair<string, List<Placement>> pageData in placementsPerPage)
                {
                    // Create placements
                    SetPlacements(project.DatabaseIdentifier, pageData.Key, pageData.Value);
                }

                // Hidden placements are written after all visible ones, with one call for each
                // pair of redlining id and page.
                foreach (KeyValuePair<string, Dictionary<string, List<Placement>>> redliningData in placementsOfPageForHiddenRedlining)
                {
                    string redliningId = redliningData.Key;
                    foreach (KeyValuePair<string, List<Placement>> pageData in redliningData.Value)
                    {
                        string pageName = pageData.Key;
                        List<Placement> placements = pageData.Value;
                        
                        SetPlacementsForHiddenRedlining(project.DatabaseIdentifier, redliningId, pageName, placements);
                    }

                }

            }
            catch (Exception ex)
            {
                // Any exception raised outside the per-item handler stops all remaining work; the
                // earlier removal is not undone.
                EplAssert assert = new EplAssert();
                assert.Assert(false, ex.Message);
            }

        }

    }
}
