using System;
using System.Linq;
using System.Collections.Generic;
using DorvaDex;
using static DorvaDex.AbstractManagers;
using DorvaDex.Data;
using UnityEngine;

[AddComponentMenu("Tyrant/Managers/Arena Manager")]
public class ArenaManager : GameManager
{
    /// <summary>
    /// Cached ranking responses; a cache is reused until its NextUpdateTime passes
    /// GameTime.seconds.
    /// </summary>
    GetRankingsResponse GlobalRankings;
    GetRankingsResponse LocalRankings;

    // Data
    /// <summary>
    /// Holds an opponent the player can attack after starting arena battle process.
    /// </summary>
    public ServiceOpponentData PVPOpponent { get; private set; }

    /// <summary>
    /// Player-specific PvP-related data for things like current arena rank and win/loss percentages.
    /// </summary>
    public ServicePVPPlayerData PlayerPvPData { get; private set; }

    /// <summary>
    /// Definitions of arena ranks (I-C, C-D, etc) and how much experience it takes to accumulate each.
    /// </summary>
    public List<ServicePVPLevelData> RankData { get; private set; }

    /// <summary>
    /// Shortcut to get the rank data associated with the player's current arena rank.
    /// </summary>
    /// <value>The player PVP level data.</value>
    public ServicePVPLevelData PlayerPvPLevelData
    {
        // Throws if no pvp_data has arrived yet, since PlayerPvPData is still null.
        get { return GetRankData( PlayerPvPData.Level ); }
    }

    #region GameManager overrides

    public override void Startup()
    {
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    /// <summary>
    /// Loads all the arena data sent with API responses.
    /// </summary>
    public override void OnAPIResponse( JSONObject json )
    {
        // Opponent data
        if( json.HasField( "hunting_targets" ) )
        {
            // Only the first target is kept; an empty list clears the opponent so a stale one is
            // never attacked.
            List<ServiceOpponentData> oppList = json.ToJSONList<ServiceOpponentData>( "hunting_targets" );
            if( oppList.Count > 0 )
            {
                PVPOpponent = oppList[ 0 ];
                Messenger.Broadcast( "HUNTING_RIVALS_UPDATED" );
            }
            else
            {
                PVPOpponent = null;
            }
        }

        // Player stats data
        if( json.HasField( "pvp_data" ) )
        {
            PlayerPvPData = new ServicePVPPlayerData( json.GetField( "pvp_data" ) );
        }

        // Rank and point data
        if( json.HasField( "pvp_ranks" ) )
        {
            // Sorted by Id so RankData.Last() is the top rank and GetTierForPoints can scan in
            // ascending order.
            RankData = json.ToJSONList<ServicePVPLevelData>( "pvp_ranks" ).OrderBy( rankLevel => rankLevel.Id ).ToList();
        }
    }

    #endregion

    #region API Calls

    /// <summary>
    /// Start an arena battle against the currently availble PVPOpponent.
    /// </summary>
    public void StartArenaBattle( Action<StartArenaBattleResponse> callback )
    {
        // Needs a current PVPOpponent; with none, reading UserID throws.
        StartCoroutine( Service.StartArenaBattle( PVPOpponent.UserID, callback ) );
    }

    /// <summary>
    /// Refresh the arena opponent to someone new.
    /// </summary>
    public void RefreshArenaOpponent( Action<RefreshArenaOpponentResponse> callback )
    {
        StartCoroutine( Service.RefreshArenaOpponent( callback ) );
    }

    /// <summary>
    /// Retrieve info about the player's current arena opponent without affecting game state.
    /// </summary>
    public void GetArenaOpponent( Action<GetArenaOpponentResponse> callback = null )
    {
        StartCoroutine( Service.GetArenaOpponent( callback ) );
    }

    /// <summary>
    /// Retrieve data on the current player rankings across all World Arena players.
    /// </summary>
    public void GetGlobalRankings( Action<GetRankingsResponse> callback )
    {
        // Check cache before asking server if we have cached data that hasn't expired
        if( ( GlobalRankings != null ) && ( GlobalRankings.NextUpdateTime > GameTime.seconds ) )
        {
            if( callback != null )
            {
                callback( GlobalRankings );
            }
        }
        else
        {
            // A failed response is still passed to the callback but never replaces the cached
            // rankings.
            StartCoroutine( Service.GetArenaGlobalRankings( delegate( GetRankingsResponse res )
            {
                // Update the cached rankings if it was a success
                if( res.Response.Result )
                {
                    GlobalRankings = res;
                }

                // Run the callback
                if( callback != null )
                {
                    callback( res );
                }
            } ) );
        }
    }

    /// <summary>
    /// Retrieve data on the current player rankings across localized set of World Arena players.
    /// </summary>
    public void GetLocalRankings( Action<GetRankingsResponse> callback )
    {
        // Check cache before asking server if we have cached data that hasn't expired
        if( ( LocalRankings != null ) && ( LocalRankings.NextUpdateTime > GameTime.seconds ) )
        {
            if( callback != null )
            {
                callback( LocalRankings );
            }
        }
        else
        {
            StartCoroutine( Service.GetArenaLocalRankings( delegate( GetRankingsResponse res )
            {
                // Update the cached rankings if it was a success
                if( res.Response.Result )
                {
                    LocalRankings = res;
                }

                // Run the callback
                if( callback != null )
                {
                    callback( res );
                }
            } ) );
        }
    }

    #endregion

    #region Utility functions

    /// <summary>
    /// Retrieve the point threshold at which the given rank begins.
    /// </summary>
    /// <returns>Points required.</returns>
    /// <param name="RankLevel">Rank level.</param>
    public int GetRankBasePoints( int RankLevel )
    {
        // MaxPoints of a rank is cumulative, so rank N starts where rank N-1 ends; for example, if
        // rank 1 ends at 100, rank 2 starts at 100.
        return ( RankLevel <= 1 ) ? 0 : GetRankData( RankLevel - 1 ).MaxPoints;
    }

    /// <summary>
    /// Look up data for a particular World Arena rank level.
    /// </summary>
    /// <returns>The rank data.</returns>
    /// <param name="RankLevel">Rank level.</param>
    public ServicePVPLevelData GetRankData( int RankLevel )
    {
        // Levels below 1 clamp to 1, and unknown levels fall back to the highest rank; RankData
        // must already be loaded and non-empty.
        RankLevel = Mathf.Max( 1, RankLevel );
        ServicePVPLevelData RankData = this.RankData.Find( x => x.Id == RankLevel );
        if( RankData == null )
        {
            RankData = this.RankData.Last();
        }

        return RankData;
    }

    /// <summary>
    /// Get the rank tier for a given number of arena points
    /// </summary>
    /// <param name="Points">Points to check for.</param>
    public int GetTierForPoints( int Points )
    {
        // Returns 0 when the points reach or pass every rank's MaxPoints.
        int Tier = 0;
        for( int i = 0; i < RankData.Count; i++ )
        {
            if( Points < RankData[ i ].MaxPoints )
            {
                Tier = RankData[ i ].Id;
                break;
            }
        }

        return Tier;
    }

    // Retrieve the point total at a given percentage through a rank
    public int GetPoints( int PVPLevel, float Percentage )
    {
        int BasePoints = 0;

        if( PVPLevel > 1 )
        {
            BasePoints = GetRankData( PVPLevel - 1 ).MaxPoints;
        }

        int MaxPoints = GetRankData( PVPLevel ).MaxPoints;
        // Interpolates inside the rank; for example, base 100, max 300 and 0.5 give 200.
        return BasePoints + Mathf.RoundToInt( ( MaxPoints - BasePoints ) * Percentage );
    }

    public int GetBasePoints( int PVPLevel )
    {
        return ( PVPLevel > 1 ) ? GetRankData( PVPLevel - 1 ).MaxPoints : 0;
    }

    public int GetMaxPoints( int PVPLevel )
    {
        // MaxPoints is cumulative, so it is already the point total at which this rank ends.
        return GetRankData( PVPLevel ).MaxPoints;
    }

    /// <summary>
    /// Offsets rank-relative points by the rank's starting threshold.
    /// </summary>
    public int GetPoints( int PVPLevel, int Points )
    {
        int BasePoints = 0;

        if( PVPLevel > 1 )
        {
            BasePoints = GetRankData( PVPLevel - 1 ).MaxPoints;
        }

        return BasePoints + Points;
    }

    #endregion
}
