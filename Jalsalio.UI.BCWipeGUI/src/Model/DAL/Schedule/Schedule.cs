namespace Jalsalio.UI.BCWipeGUI.Model.DAL.Schedule
{
    using System;
    using Newtonsoft.Json;

    using Jalsalio.UI.Shared.BCWipe.Model.DAL;
    using Jalsalio.UI.Utils;

    /// <summary>
    /// Schedule information of a task.
    /// </summary>
    public class Schedule : BCWipeJsonDalObject<Schedule>
    {
        /// <summary>
        /// Gets or sets the next wipe time.
        /// </summary>
        [JsonProperty(PropertyName = "nextExecutionTime")]
        [Obsolete("A low level JSON serialization code, should not be called directly")]
        public long? JsonNextExecutionTime { get; set; }

        /// <summary>
        /// Gets the next wipe time as a DateTime object.
        /// </summary>
        [JsonIgnore]
        public DateTime NextExecutionTime
        {
            get
            {
                // If the conversion throws, the value reads as DateTime.MinValue, while a missing
                // value reads as the Unix epoch; the two cases can be told apart.
                DateTime result = DateTime.MinValue;

                try
                {
                    result = this.JsonNextExecutionTime != null ? DateTimeUtils.UnixTimeMsToLocalDateTime((long)this.JsonNextExecutionTime) : DateTimeUtils.UnixEpoch;
                }
                catch
                {
                }

                return result;
            }
            set
            {
                // Dates on or before 1900-01-01, including DateTime.MinValue, clear the stored
                // time, so the value becomes null on the wire.
                if (value > new DateTime(1900, 1, 1))
                {
                    this.JsonNextExecutionTime = DateTimeUtils.LocalDateTimeToUnixTimeMs(value);
                }
                else
                {
                    this.JsonNextExecutionTime = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets recurring run-once-executed task info (one time task execution or userlogoff execution regularity object).
        /// </summary>
        [JsonProperty(PropertyName = "scheduleOnce")]
        public ScheduleOnce ScheduleOnce { get; set; }

        /// <summary>
        /// Gets or sets the scheduling data for daily tasks
        /// </summary>
        [JsonProperty(PropertyName = "scheduleDaily")]
        public ScheduleDaily ScheduleDaily { get; set; }

        /// <summary>
        /// Gets or sets the scheduling data for weekly tasks
        /// </summary>
        [JsonProperty(PropertyName = "scheduleWeekly")]
        public ScheduleWeekly ScheduleWeekly { get; set; }

        /// <summary>
        /// Gets or sets the scheduling data for monthly tasks
        /// </summary>
        [JsonProperty(PropertyName = "scheduleMonthly")]
        public ScheduleMonthly ScheduleMonthly { get; set; }

        /// <summary>
        /// Gets or sets scheduling at startup regularity object
        /// </summary>
        [JsonProperty(PropertyName = "scheduleAtStartup")]
        public ScheduleRegularly ScheduleAtStartup { get; set; }

        /// <summary>
        /// Gets or sets user login scheduling regularity object
        /// </summary>
        [JsonProperty(PropertyName = "scheduleAtUserLogon")]
        public ScheduleRegularly ScheduleAtUserLogon { get; set; }

        /// <summary>
        /// Gets or sets user logoff/shutdown scheduling regularity object
        /// </summary>
        [JsonProperty(PropertyName = "scheduleAtUserLogoffShutdown")]
        public ScheduleRegularly ScheduleAtUserLogoffShutdown { get; set; }

        /// <summary>
        /// Gets a string name to serialize this object's entity-type to JSON
        /// </summary>
        [JsonIgnore]
        public override string JsonEntityName
        {
            get
            {
                return "schedule";
            }
        }
        
        /// <summary>
        /// Updates object with a given one's reference properties
        /// </summary>
        /// <param name="anotherObj"></param>
        public override void UpdateReferencePublicPropertiesFrom(Schedule anotherObj)
        {
            // Each kind is deep-cloned so the schedules never share sub-objects; null kinds stay
            // null.
            this.ScheduleOnce = anotherObj.ScheduleOnce == null ? null : anotherObj.ScheduleOnce.Clone();
            this.ScheduleDaily = anotherObj.ScheduleDaily == null ? null : anotherObj.ScheduleDaily.Clone();
            this.ScheduleWeekly = anotherObj.ScheduleWeekly == null ? null : anotherObj.ScheduleWeekly.Clone();
            this.ScheduleMonthly = anotherObj.ScheduleMonthly == null ? null : anotherObj.ScheduleMonthly.Clone();
            this.ScheduleAtStartup = anotherObj.ScheduleAtStartup == null ? null : anotherObj.ScheduleAtStartup.Clone();
            this.ScheduleAtUserLogon = anotherObj.ScheduleAtUserLogon == null ? null : anotherObj.ScheduleAtUserLogon.Clone();
            this.ScheduleAtUserLogoffShutdown = anotherObj.ScheduleAtUserLogoffShutdown == null ? null : anotherObj.ScheduleAtUserLogoffShutdown.Clone();
            // The parent is set again so that the newly cloned kinds point back to this schedule.
            this.SetParent(this.Parent);
        }

        /// <summary>
        /// Updates object with a given one's value properties
        /// </summary>
        /// <param name="anotherObj"></param>
        public override void UpdateValuePublicPropertiesFrom(Schedule anotherObj)
        {
            this.NextExecutionTime = anotherObj.NextExecutionTime;
        }

        /// <summary>
        /// Updates object with a given one's meta properties
        /// </summary>
        /// <param name="anotherObj"></param>
        public override void UpdateMetaPublicPropertiesFrom(Schedule anotherObj)
        {
        }

        /// <summary>
        /// Sets a given object as the parent of this one
        /// </summary>
        /// <param name="obj">parent object</param>
        public override void SetParent(BCWipeJsonDalObject obj)
        {
            base.SetParent(obj);
            this.ScheduleOnce?.SetParent(this);
            this.ScheduleDaily?.SetParent(this);
            this.ScheduleWeekly?.SetParent(this);
            this.ScheduleMonthly?.SetParent(this);
            this.ScheduleAtStartup?.SetParent(this);
            this.ScheduleAtUserLogon?.SetParent(this);
            this.ScheduleAtUserLogoffShutdown?.SetParent(this);
        }

        /// <summary>
        /// GetScheduleKind
        /// </summary>
        /// <returns>ScheduleKind</returns>
        public IScheduleKind GetScheduleKind()
        {
            // If several kinds are set, the first non-null in this order wins; note that logon is
            // checked before startup, which differs from the property order.
            if (this.ScheduleOnce != null)
            {
                return this.ScheduleOnce;
            }
            else if (this.ScheduleDaily != null)
            {
                return this.ScheduleDaily;
            }
            else if (this.ScheduleWeekly != null)
            {
                return this.ScheduleWeekly;
            }
            else if (this.ScheduleMonthly != null)
            {
                return this.ScheduleMonthly;
            }
            else if (this.ScheduleAtUserLogon != null)
            {
                return this.ScheduleAtUserLogon;
            }
            else if (this.ScheduleAtStartup != null)
            {
                return this.ScheduleAtStartup;
            }
            else if (this.ScheduleAtUserLogoffShutdown != null)
            {
                return this.ScheduleAtUserLogoffShutdown;
            }
            else
            {
                // Null means no schedule kind is set at all.
                return null;
            }
        }
    }
}
