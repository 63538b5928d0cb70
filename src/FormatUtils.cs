/*
 * Formats a duration in seconds as text in four styles: clock digits, a full unit list, a list
 * capped at a count of units, and only the largest unit. Each method splits the time into days,
 * hours, minutes and seconds with Math.Floor division and remainder. Negative input yields a fixed
 * zero string.
 */
using System;

public class FormatUtils {
	// compact time digital representation "[h]:mm:ss"
	// if time has no hours, the hours component is excluded
	public static string TimeDigital( long time ) {

		double ftime = time;

		int secInHour = 3600;
		// Hours are not capped at 24. For example, 90000 seconds gives hh = 25 and the result
		// "25:00:00".
		double hh = Math.Floor( ftime / secInHour );
		ftime %= secInHour;

		int secInMin = 60;
		double mm = Math.Floor( ftime / secInMin );
		ftime %= secInMin;

		// force zero paddings
		string hhs = hh < 10 ? "0" + hh : "" + hh;
		string mms = mm < 10 ? "0" + mm : "" + mm;
		string ss = ftime < 10 ? "0" + ftime : "" + ftime;
		

		// Tested after the split. For example, 3725 gives 1 hour, 2 minutes and 5 seconds, so
		// "01:02:05", while 125 gives "02:05".
		if ( time < 0 ) {
			return "00:00";
		}

		if ( hh > 0 ) {
			return hhs + ":" + mms + ":" + ss;
		}

		return mms + ":" + ss;

	}

	// full time as "*d" days, "*h" hours, "*m" minutes, "*s" seconds
	public static string TimeFull( long time ) {

		double ftime = time;

		int secInDay = 24 * 60 * 60;
		double dd = Math.Floor( ftime / secInDay );
		ftime %= secInDay;

		int secInHour = 3600;
		double hh = Math.Floor( ftime / secInHour );
		ftime %= secInHour;

		int secInMin = 60;
		double mm = Math.Floor( ftime / secInMin );
		ftime %= secInMin;

		// Zero-valued units are omitted. For example, 90061 gives "1d, 1h, 1m, 1s", and an input
		// of 0 gives an empty string.
		if ( time < 0 ) {
			return "0s";
		}
		else {
			string s = string.Empty;

			if ( dd > 0 ) {
				s = s + string.Empty + dd + "d";
			}

			if ( hh > 0 ) {
				if ( s.Length > 0 ) {
					s += ", ";
				}
				s = s + string.Empty + hh + "h";
			}

			if ( mm > 0 ) {
				if ( s.Length > 0 ) {
					s += ", ";
				}
				s = s + string.Empty + mm + "m";
			}

			if ( ftime > 0 ) {
				if ( s.Length > 0 ) {
					s += ", ";
				}
				s = s + string.Empty + ftime + "s";
			}

			return s;
		}
	}

	// time X number of sig figs
	// (ex. 1d, 2h)
	public static string TimeConcise( long time, int maxSigFigs = 2 ) {
		double ftime = time;	
		int secInDay = 24 * 60 * 60;
		double dd = Math.Floor( ftime / secInDay );
		ftime %= secInDay;
		int secInHour = 3600;
		double hh = Math.Floor( ftime / secInHour );
		ftime %= secInHour;
		int secInMin = 60;
		double mm = Math.Floor( ftime / secInMin );
		ftime %= secInMin;
		
		if ( time < 0 ) {
			return "0s";
		}
		else {

			// sf counts the units written so far, and the method returns once it reaches
			// maxSigFigs. Zero units are skipped rather than counted, so 86401 with the default of
			// 2 gives "1d, 1s". A maxSigFigs of 1 or less stops after the first nonzero unit.
			int sf = 1;
			string s = string.Empty;

			if ( dd > 0 ) {
				s = s + string.Empty + dd + "d";
				if ( sf++ >= maxSigFigs ) {
					return s;
				}
				
			}
			
			if ( hh > 0 ) {
				if ( sf > 1 ) {
					s += ", ";
				}
				s = s + string.Empty + hh + "h";
				if ( sf++ >= maxSigFigs ) {
					return s;
				}
				
			}
			
			if ( mm > 0 ) {
				if ( sf > 1 ) {
					s += ", ";
				}
				s = s + string.Empty + mm + "m";
				if ( sf++ >= maxSigFigs ) {
					return s;
				}
				
			}
			
			if ( ftime > 0 ) {
				if ( sf > 1 ) {
					s += ", ";
				}
				s = s + string.Empty + ftime + "s";
				if ( sf++ >= maxSigFigs ) {
					return s;
				}
				
			}
			
			return s;
		}
	}
	
	// only the largest whole time unit
	// (ex. 1d, 2h, 5m or "under 1m")
	public static string TimeBallpark( long time) {
		double ftime = time;	
		int secInDay = 24 * 60 * 60;
		double dd = Math.Floor( ftime / secInDay );
		ftime %= secInDay;
		int secInHour = 3600;
		double hh = Math.Floor( ftime / secInHour );
		ftime %= secInHour;
		int secInMin = 60;
		double mm = Math.Floor( ftime / secInMin );
		ftime %= secInMin;
		
		if ( time < 0 ) {
			return "0s";
		}

		if ( dd > 0 )
		{
			return string.Empty + dd + "d";
		}
		
		if ( hh > 0 )
		{
			return string.Empty + hh + "h";
		}
		
		if ( mm > 0 )
		{
			return string.Empty + mm + "m";		
		}
		
		// Reached for 0 to 59 seconds, so an input of 0 also reads "under 1m".
		return "under 1m";
	}
}
