/*
 * Event data tying an animal, a route, an event type and a waypoint index together, stamped with
 * local time at construction. ToString reads both the animal and route names.
 */
using System;
using UnityEngine;

public class RouteEventArgs : EventArgs {

	public Animal animal;
	public Route route;
	public RouteEventTypes type;
	public int waypointIndex;
	public DateTime time;

	public RouteEventArgs (Animal animal, Route route, RouteEventTypes type, int waypointIndex) {
		this.animal = animal;
		this.route = route;
		this.type = type;
		this.waypointIndex = waypointIndex;
		time = DateTime.Now;
	}

	public override string ToString () {
		return string.Format ("[RouteEventArgs time = {0}, animal = {1}, route = {2} ({3}), event = {4}, waypoint = {5}]", this.time, this.animal.Name, this.route.Name, this.route.type, this.type, this.waypointIndex);
	}

}
