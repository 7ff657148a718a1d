/*
 * Declares what a course designer must expose: the design and its mode, camera modes, waypoint
 * selection and conversion, obstacle and decoration editing, the error list and fixing, saving and
 * undo. Several bool properties sit beside a matching command, such as
 * CanInsertWaypointBeforeSelected beside InsertWaypointBeforeSelected and CanUndo beside Undo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the designer dialogs use of the course designer.
/// </summary>
public interface CourseDesignerInterface {

	CourseDesign CourseDesign { get; }

	CourseDesignModes CourseDesignMode { get; set; }

	CameraModes CameraMode { get; set; }

	/// <summary>
	/// Setter only, so a caller can store this value but cannot read it back through the interface.
	/// </summary>
	CameraModes CameraModeBeforeEdit { set; }

	List<Rect> ControlsBoxRects { get; }

	GameObject CourseDesignImagePlane { get; }

	Waypoint SelectedWaypoint { get; }

	List<CourseDesignError> Errors { get; set; }

	float DefaultObstacleHeight { get; set; }

	bool MainMenuButtonsVisible { get; }

	bool CourseDesignTimeLimitsNeedUpdate { get; set; }

	DateTime LastSaveDateTime { get; }

	void DestroyImmediateCourseDesigner();

	void SetCourseDesignType(CourseDesignTypes designType);

	void DeleteSelectedWaypoint();

	bool CanInsertWaypointBeforeSelected { get; }

	void InsertWaypointBeforeSelected();

	bool SelectedWaypointCanBeStart { get; }

	void MarkStartFinish();

	void UpdateBorders();

	void ConvertSelectedWaypointToObstacle();

	void ConvertSelectedObstacleToWaypoint();

	void EditWaypointCamera(Waypoint waypoint);

	void EditObstacle(Obstacle obstacle);

	void EditDecoration(Decoration decoration);

	void EndEditArena();

	void UpdateRoute();

	void CenterCamera();

	void SaveCourseDesign();

	void DeleteAutoSave();

	bool CanUndo { get; }

	void Undo();

	void FixError(CourseDesignError error);
}
