/*
 * Carries a fixed message telling the user to set the workspace background before exporting.
 */
using System;

namespace IntraVUE_plant_layout_exporter
{
    public class WorkspaceNotInitializedException : Exception
    {
        public WorkspaceNotInitializedException()
            : base("The IntraVUE workspace has no background set; initialize the workspace first.")
        {
        }
    }
}
