/*
 * Wraps one SQLite connection in a shared instance that opens pelmerex.db in the persistent data
 * folder and creates the four tables if they are missing. Groups and channels are replaced as a
 * whole inside a transaction. Favourites are copies of channels with negative ids in the
 * favourites group, and HandleFavoriteGroup runs after every favourites change to add or remove
 * that group's row. EPG rows are replaced in bulk and queried by time overlap, while feed rows are
 * only appended or cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Network.API.Dto.Response;
using SQLite;
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// The local database in the persistent data folder; it is reopened when that folder changes.
    /// Favourites are copies of channels with the negated id in the favourites group.
    /// </summary>
    public class DbHelper
    {
        private const string FAVORITES_GROUP_NAME = "Favorites";

        private static DbHelper _instance;

        private readonly string _folder;
        private readonly SQLiteConnection _db;

        private DbHelper(string folder)
        {
            _folder = folder;
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(folder);
            _db = new SQLiteConnection(Path.Combine(folder, "pelmerex.db"));
            _db.CreateTable<GroupModel>();
            _db.CreateTable<ChannelModel>();
            _db.CreateTable<EpgModel>();
            _db.CreateTable<LongRssFeedModel>();
        }

        public static DbHelper GetInstance()
        {
            var folder = Application.persistentDataPath;
            // When the persistent data path differs from the one the instance was opened with, the
            // old connection is closed and a new one is opened on the new folder.
            if (_instance == null || _instance._folder != folder)
            {
                _instance?._db.Close();
                _instance = new DbHelper(folder);
            }

            return _instance;
        }

        public void ClearAll()
        {
            _db.DeleteAll<GroupModel>();
            _db.DeleteAll<ChannelModel>();
            _db.DeleteAll<EpgModel>();
            _db.DeleteAll<LongRssFeedModel>();
        }

        #region Groups and channels

        /// <summary>
        /// Replaces the groups and channels; favourites of channels still listed are kept.
        /// </summary>
        public void SaveGroupsWithChannels(List<TvGroupDTO> groups)
        {
            // The favourites are read before the delete, and the ids are negated back to the
            // original channel ids; for example, a favourite -42 yields 42.
            var favoriteIds = GetChannelsByGroupId(AppConstants.FAVORITES_GROUP_ID).Select(c => -c.Id).ToList();
            // The deletes and inserts run as one transaction, so an exception inside rolls back to
            // the previous groups and channels.
            _db.RunInTransaction(() =>
            {
                // This also deletes the favourites group row, which HandleFavoriteGroup recreates
                // after the transaction if any favourites survive.
                _db.DeleteAll<GroupModel>();
                _db.DeleteAll<ChannelModel>();
                foreach (var group in groups)
                {
                    // InsertOrReplace means that when an id appears twice in the list, the last
                    // row with that id is the one kept.
                    _db.InsertOrReplace(new GroupModel { Id = group.Id, Position = group.Position, Name = group.Name, Logo = group.Logo });
                    foreach (var channel in group.GroupChannelDataDto.ChannelList)
                    {
                        _db.InsertOrReplace(new ChannelModel
                        {
                            Id = channel.Id, GroupId = group.Id, ChannelId = channel.ChannelId,
                            Position = channel.Position, Name = channel.Name, Logo = channel.Logo
                        });
                    }
                }

                foreach (var id in favoriteIds)
                {
                    // The lookup sees the rows inserted above, so a favourite is restored only if
                    // its channel is still listed; favourites of removed channels are dropped.
                    var channel = GetChannelById(id);
                    if (channel != null) _db.Insert(ToFavorite(channel));
                }
            });
            HandleFavoriteGroup();
        }

        /// <summary>
        /// The favourites group exists exactly while it holds channels.
        /// </summary>
        public void HandleFavoriteGroup()
        {
            if (GetChannelsByGroupId(AppConstants.FAVORITES_GROUP_ID).Count > 0)
            {
                _db.InsertOrReplace(new GroupModel
                {
                    Id = AppConstants.FAVORITES_GROUP_ID, Position = AppConstants.FAVORITES_GROUP_POSITION, Name = FAVORITES_GROUP_NAME
                });
            }
            else
            {
                _db.Delete<GroupModel>(AppConstants.FAVORITES_GROUP_ID);
            }
        }

        /// <summary>
        /// Favourites first, then every group's channels, in group and channel order.
        /// </summary>
        public List<ChannelModel> GetAllChannels()
        {
            // The inner join leaves out channels whose group row is missing, and Id breaks ties
            // between groups with the same position.
            return _db.Query<ChannelModel>(
                "SELECT c.* FROM ChannelModel c JOIN GroupModel g ON g.Id = c.GroupId ORDER BY g.Position, g.Id, c.Position");
        }

        public List<ChannelModel> GetChannelsByGroupId(int groupId)
        {
            // With the favourites group id, this returns the negative-id favourite copies.
            return _db.Query<ChannelModel>("SELECT * FROM ChannelModel WHERE GroupId = ? ORDER BY Position", groupId);
        }

        public List<GroupModel> GetAllGroups()
        {
            return _db.Query<GroupModel>("SELECT * FROM GroupModel ORDER BY Position, Id");
        }

        public ChannelModel GetChannelById(int id)
        {
            return _db.Find<ChannelModel>(id);
        }

        public bool IsChannelExist(int id)
        {
            return GetChannelById(id) != null;
        }

        /// <summary>
        /// The channel (not its favourite copy) with that channel number, or null.
        /// </summary>
        public ChannelModel GetChannelByPosition(int position)
        {
            // The favourite copy shares the original's Position, so the favourites group is
            // excluded to return the original channel.
            return _db.Query<ChannelModel>("SELECT * FROM ChannelModel WHERE Position = ? AND GroupId <> ? LIMIT 1",
                position, AppConstants.FAVORITES_GROUP_ID).FirstOrDefault();
        }

        public bool IsFavoriteChannel(int id)
        {
            // Either id form works: 42 and -42 both check the row -42.
            return IsChannelExist(-Math.Abs(id));
        }

        /// <summary>
        /// Stores the favourite copy of the channel and returns it.
        /// </summary>
        public ChannelModel AddFavoriteChannel(ChannelModel channel)
        {
            var favorite = ToFavorite(channel);
            // InsertOrReplace keeps a single copy when a channel is added as a favourite twice.
            _db.InsertOrReplace(favorite);
            HandleFavoriteGroup();
            return favorite;
        }

        public void RemoveFavoriteChannel(int id)
        {
            _db.Delete<ChannelModel>(-Math.Abs(id));
            HandleFavoriteGroup();
        }

        private static ChannelModel ToFavorite(ChannelModel channel)
        {
            return new ChannelModel
            {
                Id = -Math.Abs(channel.Id), GroupId = AppConstants.FAVORITES_GROUP_ID, ChannelId = channel.ChannelId,
                Position = channel.Position, Name = channel.Name, Logo = channel.Logo
            };
        }

        #endregion

        #region EPG

        public void SaveEpgAllDtos(List<EpgAllDTO> epgAllDtos)
        {
            _db.RunInTransaction(() =>
            {
                _db.DeleteAll<EpgModel>();
                _db.InsertAll(epgAllDtos.SelectMany(channel => channel.Schedules.Select(epg => new EpgModel
                {
                    ChannelId = channel.ChannelId, Begin = epg.Begin, End = epg.End, Title = epg.Title, Description = epg.Description
                })), false);
            });
        }

        /// <summary>
        /// Programmes of the channel that overlap [begin, end), by begin time.
        /// </summary>
        public List<EpgModel> GetEpgsPeriodByChannelId(int channelId, long begin, long end)
        {
            // Overlap means ending after the window starts and beginning before it ends. For
            // example, a 10–11 programme is left out of an 11–12 window because its End is not
            // greater than 11. Begin and End are bracketed because both are SQL keywords.
            return _db.Query<EpgModel>("SELECT * FROM EpgModel WHERE ChannelId = ? AND [End] > ? AND [Begin] < ? ORDER BY [Begin]",
                channelId, begin, end);
        }

        public long GetEpgMinimalBegin()
        {
            // The minimum and the maximum below are taken over every channel's programmes.
            return _db.ExecuteScalar<long>("SELECT MIN([Begin]) FROM EpgModel");
        }

        public long GetEpgMaximalEnd()
        {
            return _db.ExecuteScalar<long>("SELECT MAX([End]) FROM EpgModel");
        }

        public int GetEpgCount()
        {
            return _db.Table<EpgModel>().Count();
        }

        #endregion

        #region Media feed

        public void SaveLongRssFeed(LongRssFeedModel model)
        {
            // Insert only appends rows, so repeated saves of the same item are stored separately
            // until ClearLongRssFeedTable runs.
            _db.Insert(model);
        }

        public List<LongRssFeedModel> GetLongRssFeedModelList()
        {
            return _db.Table<LongRssFeedModel>().ToList();
        }

        public void ClearLongRssFeedTable()
        {
            _db.DeleteAll<LongRssFeedModel>();
        }

        #endregion
    }
}
