/*
 * Holds the start and stop of one booked time span; the constructor stores both as given and does
 * not check that StopTime comes after StartTime.
 */
namespace LORSADEX.Definitions
{
    using System;
    using LorvoDex.Entities;

	[Serializable]
	public class BookingSegment
	{
		public System.DateTime StartTime {get;set;}
		public System.DateTime StopTime {get;set;}
        
		public BookingSegment(System.DateTime startTime, System.DateTime stopTime)
		{
            StartTime = startTime;
            StopTime = stopTime;
		}
	};
}
