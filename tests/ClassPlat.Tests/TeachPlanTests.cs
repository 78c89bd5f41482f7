/*
 * Checks how ActivityTypeModel lays activities out as week timetable cells. SetDayPlan builds
 * cells for the week starting at the given date: one per day, or a single whole-week cell when
 * IsMerge is 1. ResetDayPlan refills those existing cells from a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Growing.AuthorwareCore.Models;
using Xunit;

namespace ClassPlat.Tests
{
    /// <summary>
    /// 007 teaching plan: the week timetable cells (ActivityTypeModel.SetDayPlan/ResetDayPlan).
    /// </summary>
    public class TeachPlanTests
    {
        /// <summary>
        /// A fixed Monday used as the start of every test week.
        /// </summary>
        private static readonly DateTime Monday = new DateTime(2026, 3, 2);

        private static ActivityListModel Act(string id, DateTime date)
        {
            return new ActivityListModel() { Id = id, TypeId = "t1", ActivityDate = date };
        }

        [Fact]
        public void SetDayPlan_PutsEachActivityIntoItsDayAndDropsOtherWeeks()
        {
            var type = new ActivityTypeModel() { Id = "t1", IsMerge = 0 };
            var list = new List<ActivityListModel>()
            {
                Act("tue", Monday.AddDays(1).AddHours(9)),
                Act("sun", Monday.AddDays(6).AddHours(23)),
                Act("next", Monday.AddDays(7))
            };

            // The start date carries 08:00, but the cells are dated at midnight. Tuesday 09:00
            // goes to cell 1, Sunday 23:00 still falls inside the week and goes to cell 6, and
            // next Monday lies outside the week and is dropped.
            type.SetDayPlan(list, Monday.AddHours(8));

            Assert.Equal(7, type.DayPlanList.Count);
            Assert.Equal(Enumerable.Range(0, 7).Select(i => Monday.AddDays(i)), type.DayPlanList.Select(p => p.Date));
            Assert.All(type.DayPlanList, p => Assert.True(p.TypeId == "t1" && !p.IsWholeWeek && !p.IsHomeTask));
            Assert.Equal("tue", type.DayPlanList[1].ActivityList.Single().Id);
            Assert.Equal("sun", type.DayPlanList[6].ActivityList.Single().Id);
            Assert.Equal(2, type.DayPlanList.Sum(p => p.ActivityList.Count));
        }

        [Fact]
        public void SetDayPlan_WholeWeekHomeTaskHasOneCellWithAllActivities()
        {
            var type = new ActivityTypeModel() { Id = "t1", IsMerge = 1, IsHomeTask = true };

            // IsMerge 1 gives one cell dated at the week start; it holds every activity in input
            // order and copies IsHomeTask.
            type.SetDayPlan(new List<ActivityListModel>() { Act("a", Monday.AddDays(2)), Act("b", Monday.AddDays(4)) }, Monday);

            var cell = Assert.Single(type.DayPlanList);
            Assert.True(cell.IsWholeWeek);
            Assert.True(cell.IsHomeTask);
            Assert.Equal(Monday, cell.Date);
            Assert.Equal(new[] { "a", "b" }, cell.ActivityList.Select(p => p.Id));
        }

        [Fact]
        public void ResetDayPlan_RefillsTheSameCellsAndNullEmptiesThem()
        {
            var type = new ActivityTypeModel() { Id = "t1", IsMerge = 0, IsHomeTask = true };
            type.SetDayPlan(new List<ActivityListModel>() { Act("old", Monday) }, Monday);
            var cells = type.DayPlanList.ToList();

            // The snapshot is still asserted on after the reset, so the cells are the same objects
            // refilled in place. The old activity is cleared, and Thursday's activity lands in
            // cell 3 of the week set earlier.
            type.ResetDayPlan(new List<ActivityListModel>() { Act("new", Monday.AddDays(3)) });

            Assert.Equal(cells, type.DayPlanList.ToList());
            Assert.All(cells, p => Assert.True(p.IsHomeTask));
            Assert.Empty(cells[0].ActivityList);
            Assert.Equal("new", cells[3].ActivityList.Single().Id);

            // A null list empties every cell.
            type.ResetDayPlan(null);

            Assert.All(cells, p => Assert.Empty(p.ActivityList));
        }
    }
}
