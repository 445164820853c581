/*
 * Groups a game id, a target path and a version string with an observable list of IFileInfo
 * path-and-time pairs. Only the collection itself raises change notifications.
 */
using System;
using System.Collections.ObjectModel;

namespace TorsaRa.Common.Model.Trigger
{
    public class ModInstallLogModel
    {
        private int gameId;
        private string targetPath;
        private string version;

        private ObservableCollection<IFileInfo> iFileINfo;

        public ModInstallLogModel()
        {
            // The list is created here so callers can Add to it without a null check, though the
            // setter can still replace it.
            iFileINfo = new ObservableCollection<IFileInfo>();
        }

        public ObservableCollection<IFileInfo> IFileINfo { get => iFileINfo; set => iFileINfo = value; }

        public string Version { get => version; set => version = value; }

        public string TargetPath { get => targetPath; set => targetPath = value; }

        public int GameId { get => gameId; set => gameId = value; }
    }
}
