/*
 * Builds the menu graph for one of three app variants and tracks which node the menu is on. The
 * static constructor picks a factory from the App flags and stores its result in NavigationPath.
 * The factories build nodes with AddNode, which links each new node under its parent, and with
 * AddPaddockNodes, which adds a set of breed paddock branches. Each MenuNavigationItem carries a
 * label, a menu script type, an optional scene and background name, and reload, fade and pause
 * flags that NavigationController reads after a move. GoNext steps to a child by position, GoBack
 * climbs toward the root, and the two Find methods turn a label into a child node or its position.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuNavigationPath
{
    /// <summary>
    /// The node the menu is showing. GoNext and GoBack move this field on the shared NavigationPath
    /// instance, while Reset and the constructor set it on the instance they are called on.
    /// </summary>
    public Node<MenuNavigationItem> currentNode;
    /// <summary>
    /// The one path used at run time. The static constructor fills it before this class is first
    /// used, and NavigationController reads its currentNode on each move.
    /// </summary>
    public static MenuNavigationPath NavigationPath;
    /// <summary>
    /// Holds only the root node. The factories add the root to this list and reach every other node
    /// through ChildNodes.
    /// </summary>
    public NodeList<MenuNavigationItem> items = new NodeList<MenuNavigationItem>();

    public MenuNavigationPath(NodeList<MenuNavigationItem> items)
    {
        this.items = items;
        // Starts at items[0], the root each factory adds, so items must hold at least that root
        // before construction.
        currentNode = items[0];

    }

    static MenuNavigationPath()
    {
        // IsBreeding is checked before IsJumpyHorse, so breeding wins if both flags are set, and
        // show jumping is the fallback when neither is.
        if (App.IsBreeding)
        {
            NavigationPath = CreateBreedingNavigationPath();
        }
        else if (App.IsJumpyHorse)
        {
            NavigationPath = CreateJumpyHorseNavigationPath();
        }
        else
        {
            NavigationPath = CreateShowJumpingNavigationPath();
        }
    }

    public void Reset()
    {
        // Returns to the root. NavigationController.Reset calls this after clearing its own state.
        currentNode = items[0];
    }

    /// <summary>
    /// Moves the shared path up the tree. At a root it resets instead. Otherwise it climbs one
    /// parent and keeps climbing while the reached node's menu script type derives from
    /// CreateItemsMenuScript, so Back skips those intermediate nodes and lands on the nearest
    /// ancestor whose type does not. Type.IsSubclassOf is false for the type itself, so a node
    /// typed exactly CreateItemsMenuScript stops the climb.
    /// </summary>
    public void GoBack()
    {
        if (NavigationPath.currentNode.Parent == null)
        {
            // When called through NavigationPath, as NavigationController does, this puts the
            // shared path back at its root.
            Reset();
        }
        else
        {
            do
            {
                // Example: if the current node's parent derives from CreateItemsMenuScript and the
                // grandparent does not, one GoBack moves up two levels.
                NavigationPath.currentNode = NavigationPath.currentNode.Parent;
            } while (NavigationPath.currentNode.Value.menuScriptType.IsSubclassOf(typeof(CreateItemsMenuScript)));
        }
    }

    /// <summary>
    /// Moves to the child at position index in ChildNodes, the same position
    /// FindChildNodeIndexByName reports. Out-of-range input only logs a message and leaves
    /// currentNode unchanged; for example, with three children, index 3 or -1 logs and stays.
    /// </summary>
    public void GoNext(int index)
    {
        if (index >= 0 && NavigationPath.currentNode.ChildNodes.Count > index)
        {
            NavigationPath.currentNode = NavigationPath.currentNode.ChildNodes[index];
        }
        else
        {
            Debug.Log("No such child menu index: " + index);
        }
    }

    /// <summary>
    /// Breeding variant: the root opens the breeding paddock scene and has an art branch and a main
    /// menu under it. GoNext passes a node's reloadSceneRequired to LoadCurrentScene. Entries that
    /// name BreedingMainMenuScene without that flag are therefore skipped when the scene is already
    /// active, while flagged ones reload it.
    /// </summary>
    public static MenuNavigationPath CreateBreedingNavigationPath()
    {
        NodeList<MenuNavigationItem> items = new NodeList<MenuNavigationItem>();
        

        //breeding screen
        Node<MenuNavigationItem> breedingNode = AddNode(null, "", typeof(BreedingGameBase), "BreedingPaddock", null);
        breedingNode.Value.reloadSceneRequired = true;
        // Only the root goes into items, and the constructor starts the path there.
        // LoadCurrentScene replaces its BreedingPaddock scene name with the scene saved in the
        // breeding settings when one is set.
        items.Add(breedingNode);



        //Art
        Node<MenuNavigationItem> artsMenuScriptNode = AddNode(breedingNode, "", typeof(BreedingCustomizeMenuScript), "ArtScene", null);
        // The art tools name no scene, so LoadCurrentScene falls back to the active scene
        // (ArtScene once the parent has loaded it). Because reloadSceneRequired is set, that scene
        // is then reloaded rather than skipped.
        Node<MenuNavigationItem> paintMenuScriptNode = AddNode(artsMenuScriptNode, "Painting", typeof(PainterGameMenuScript), null, null);
        paintMenuScriptNode.Value.reloadSceneRequired = true;
        Node<MenuNavigationItem> sculptMenuScriptNode = AddNode(artsMenuScriptNode, "Sculpting", typeof(SculptorGameMenuScript), null, null);
        sculptMenuScriptNode.Value.reloadSceneRequired = true;
        Node<MenuNavigationItem> scaleMenuScriptNode = AddNode(artsMenuScriptNode, "Scaling", typeof(ScalerGameMenuScript), null, null);
        scaleMenuScriptNode.Value.reloadSceneRequired = true;
        Node<MenuNavigationItem> manageAnimalMenuScriptNode = AddNode(artsMenuScriptNode, "", typeof(ManageAnimalScript), null, null);
        manageAnimalMenuScriptNode.Value.reloadSceneRequired = true;



        //Main Menu
        Node<MenuNavigationItem> breedingMainMenuNode = AddNode(breedingNode, "Main Menu", typeof(BreedingMainMenuScript), "BreedingMainMenuScene", null);
        // The main menu is added under the root after the art node. GoNext addresses children by
        // position in ChildNodes, so reordering these AddNode calls can change the index a caller
        // must pass.
        breedingMainMenuNode.Value.reloadSceneRequired = true;

        //Trading Grounds
        Node<MenuNavigationItem> tradingGroundsMainMenuNode = AddNode(breedingMainMenuNode, "Trade Horses", typeof(TradeHorsesMainMenuScript), "BreedingMainMenuScene", null);
        tradingGroundsMainMenuNode.Value.reloadSceneRequired = true;

        //Horse show competitions
        Node<MenuNavigationItem> horseShowCompetitionsMenuNode = AddNode(breedingMainMenuNode, "Horse Show Competitions", typeof(ListContestsMenuScript), "BreedingMainMenuScene", null);
        // Horse Show Competitions lists contests. Its Horse Show child switches to HorseShowScene,
        // and the same ListContestsMenuScript type reappears under Results as Competition Results.
        horseShowCompetitionsMenuNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> horseShowNode = AddNode(horseShowCompetitionsMenuNode, "Horse Show", typeof(BreedingHorseShowScript), "HorseShowScene", null);
        horseShowNode.Value.reloadSceneRequired = true;

        //Create horse Show
        Node<MenuNavigationItem> createBreedingHorseShowNode = AddNode(breedingMainMenuNode, "Create Horse Show", typeof(BreedingCreateContestMenuScript), "BreedingMainMenuScene", null);
        createBreedingHorseShowNode.Value.reloadSceneRequired = true;

        //rate button
        Node<MenuNavigationItem> breedingFeedbackNode = AddNode(breedingMainMenuNode, "Rate", typeof(BreedingFeedbackScript), "BreedingMainMenuScene", null);

        //preferences
        Node<MenuNavigationItem> breedingSoundSettingsNode = AddNode(breedingMainMenuNode, "Sound", typeof(BreedingSoundSettingsScript), "BreedingMainMenuScene", null);
        // Sound and Preferences, like Rate, About, Account, Messages, Public Discussions, All
        // Horses and Trends, carry no reload flag. Entering them from the main menu keeps
        // BreedingMainMenuScene loaded, because LoadCurrentScene returns early for the active
        // scene.
        Node<MenuNavigationItem> breedingAppSettingsNode = AddNode(breedingMainMenuNode, "Preferences", typeof(BreedingAppSettingsScript), "BreedingMainMenuScene", null);

        //about button
        Node<MenuNavigationItem> breedingAboutNode = AddNode(breedingMainMenuNode, "About", typeof(BreedingAboutScript), "BreedingMainMenuScene", null);

        //account - create account
        Node<MenuNavigationItem> createAccountMenuNode = AddNode(breedingMainMenuNode, "Account", typeof(CreateAccountScript), "BreedingMainMenuScene", null);

        //Messages
        Node<MenuNavigationItem> listNotificationsMenuNode = AddNode(breedingMainMenuNode, "Messages", typeof(ListNotificationsMenuScript), "BreedingMainMenuScene", null);


        //Results
        Node<MenuNavigationItem> BreedingResultTypesBreedingNode = AddNode(breedingMainMenuNode, "Results", typeof(BreedingResultTypesMenuScript), "BreedingMainMenuScene", null);
        // Results reloads its scene and branches to purchases, sales, competition results and the
        // wallet, each of which also reloads.
        BreedingResultTypesBreedingNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> listDiscussionsMenuNode = AddNode(breedingMainMenuNode, "Public Discussions", typeof(ListPublicDiscussionsMenuScript), "BreedingMainMenuScene", null);

        Node<MenuNavigationItem> listAllHorsesMenuNode = AddNode(breedingMainMenuNode, "All Horses", typeof(BreedingListAllHorsesMenuScript), "BreedingMainMenuScene", null);

        Node<MenuNavigationItem> listAllTrendsMenuNode = AddNode(breedingMainMenuNode, "Trends", typeof(BreedingStatsMenuScript), "BreedingMainMenuScene", null);




        // Messages gets its own Horse Show entry, a separate node from the one under the contest
        // list, so GoBack from it climbs back to Messages.
        Node<MenuNavigationItem> breedingMessageProblemNode = AddNode(listNotificationsMenuNode, "Horse Show", typeof(BreedingHorseShowScript), "HorseShowScene", null);
        breedingMessageProblemNode.Value.reloadSceneRequired = true;





        Node<MenuNavigationItem> breedingResultTypesPurchasesNode = AddNode(BreedingResultTypesBreedingNode, "Purchases", typeof(ListPurchasesMenuScript), "BreedingMainMenuScene", null);
        breedingResultTypesPurchasesNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> breedingResultTypesSalesNode = AddNode(BreedingResultTypesBreedingNode, "Sales", typeof(ListSalesMenuScript), "BreedingMainMenuScene", null);
        breedingResultTypesSalesNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> breedingResultTypesSaleNode = AddNode(BreedingResultTypesBreedingNode, "Competition Results", typeof(ListContestsMenuScript), "BreedingMainMenuScene", null);
        breedingResultTypesSaleNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> breedingResultTypesCoinsLedgerNode = AddNode(BreedingResultTypesBreedingNode, "My Wallet", typeof(BreedingPurchaseCoinsMenuScript), "BreedingMainMenuScene", null);
        breedingResultTypesCoinsLedgerNode.Value.reloadSceneRequired = true;

        // This Horse Show sits under Competition Results, which makes three routes in this tree to
        // BreedingHorseShowScript in HorseShowScene, each with its own parent chain.
        Node<MenuNavigationItem> BreedingContestResultsHorseShowNode = AddNode(breedingResultTypesSaleNode, "Horse Show", typeof(BreedingHorseShowScript), "HorseShowScene", null);
        BreedingContestResultsHorseShowNode.Value.reloadSceneRequired = true;

        return new MenuNavigationPath(items);
    }

    /// <summary>
    /// Show jumping variant. The root names no scene, so moving back to it keeps the active scene
    /// unless a reload is forced. One game node is shared: several in-game lists and the breed
    /// paddocks add it as a child, so forward navigation from them returns into the running game.
    /// </summary>
    private static MenuNavigationPath CreateShowJumpingNavigationPath()
    {
        NodeList<MenuNavigationItem> items = new NodeList<MenuNavigationItem>();

        Node<MenuNavigationItem> mainMenuNode = AddNode(null, "", typeof(ShowJumpingMainMenuScript), null, null);
        items.Add(mainMenuNode);

        Node<MenuNavigationItem> jumpingNode = AddNode(mainMenuNode, "", typeof(CreateSceneAnimalsMenuScript), "Jumping", null);
        jumpingNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> showJumpingGameMenuScriptNode = AddNode(jumpingNode, "Jumping", typeof(ShowJumpingGameMenuScript), "Jumping", null);
        // PauseOrResumeGame pauses the main game controller on arrival here. It does the same at
        // the in-game lists below that also set this flag, while Home, which does not set it,
        // resumes play.
        showJumpingGameMenuScriptNode.Value.pauseGameRequired = true;
        showJumpingGameMenuScriptNode.Value.reloadSceneRequired = true;
        showJumpingGameMenuScriptNode.Value.fadeSceneRequired = true;

        Node<MenuNavigationItem> listCourseDesignsInGameMenuScriptNode = AddNode(showJumpingGameMenuScriptNode, "Courses", typeof(ListCourseDesignsMenuScript), null, null);
        listCourseDesignsInGameMenuScriptNode.Value.pauseGameRequired = true;
        // Making the game node a child of the Courses list lets a forward step from that list, its
        // first child, return into the game. The links now run both ways, so ChildNodes forms a
        // cycle and a recursive walk must track the nodes it has visited.
        listCourseDesignsInGameMenuScriptNode.AddChildNode(showJumpingGameMenuScriptNode);

        Node<MenuNavigationItem> listAnimalsInGameMenuScriptNode = AddNode(showJumpingGameMenuScriptNode, "Horses", typeof(ListAnimalsMenuScript), null, null);
        listAnimalsInGameMenuScriptNode.Value.pauseGameRequired = true;
        listAnimalsInGameMenuScriptNode.AddChildNode(showJumpingGameMenuScriptNode);

        Node<MenuNavigationItem> listPaddocksInGameMenuScriptNode = AddNode(showJumpingGameMenuScriptNode, "Breeds", typeof(ShowJumpingPaddocksMenuScript), null, null);
        listPaddocksInGameMenuScriptNode.Value.pauseGameRequired = true;
        // Inside the game, Breeds lists the ten paddock branches. Each returned paddock menu node
        // gets the shared game node as its child, so picking a breed leads back into play.
        foreach (Node<MenuNavigationItem> node in AddPaddockNodes(listPaddocksInGameMenuScriptNode, null))
        {
            node.AddChildNode(showJumpingGameMenuScriptNode);
        }


        Node<MenuNavigationItem> listAmmunitionItemTypesInGameMenuScriptNode = AddNode(showJumpingGameMenuScriptNode, "Ammunition", typeof(ListAmmunitionItemTypesMenuScript), null, null);
        // Ammunition and its item list, like Home and Rate Course Design, get no link back to the
        // game node.
        listAmmunitionItemTypesInGameMenuScriptNode.Value.pauseGameRequired = true;

        Node<MenuNavigationItem> listAmmunitionItemsInGameMenuScriptNode = AddNode(listAmmunitionItemTypesInGameMenuScriptNode, "Ammunition Items", typeof(ListAmmunitionItemsMenuScript), null, null);
        listAmmunitionItemsInGameMenuScriptNode.Value.pauseGameRequired = true;

        Node<MenuNavigationItem> listRidersInGameMenuScriptNode = AddNode(showJumpingGameMenuScriptNode, "Riders", typeof(ListAnimalsMenuScript), null, null);
        listRidersInGameMenuScriptNode.Value.pauseGameRequired = true;
        listRidersInGameMenuScriptNode.AddChildNode(showJumpingGameMenuScriptNode);

        Node<MenuNavigationItem> controlsRidersInGameMenuScriptNode = AddNode(showJumpingGameMenuScriptNode, "Controls", typeof(GameControlsMenuScript), null, null);
        controlsRidersInGameMenuScriptNode.Value.pauseGameRequired = true;
        controlsRidersInGameMenuScriptNode.AddChildNode(showJumpingGameMenuScriptNode);

        // Entering Home leaves pauseGameRequired false, so PauseOrResumeGame resumes a paused
        // game. With no scene and no reload flag, LoadCurrentScene keeps the active scene.
        Node<MenuNavigationItem> goHomeInGameMenuScript = AddNode(showJumpingGameMenuScriptNode, "Home", typeof(GoHomeMenuScript), null, null);

        Node<MenuNavigationItem> rateCourseDesignInGameMenuScript = AddNode(showJumpingGameMenuScriptNode, "Rate Course Design", typeof(RateCourseDesignMenuScript), null, null);
        rateCourseDesignInGameMenuScript.Value.pauseGameRequired = true;



        //Course Design
        Node<MenuNavigationItem> courseDesignMenuScriptNode = AddNode(mainMenuNode, "Course Design", typeof(CreateSceneAnimalsMenuScript), null, null);
        // With no scene name but reloadSceneRequired set, GoNext here makes LoadCurrentScene
        // reload the active scene. Art, Riders, Ammunition and Competitions below work the same
        // way.
        courseDesignMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> listCourseDesignsMenuScriptNode = AddNode(courseDesignMenuScriptNode, "Course Design", typeof(ListCourseDesignsMenuScript), null, null);

        Node<MenuNavigationItem> coursePlansDownloadCourseDesignMenuScriptNode = AddNode(listCourseDesignsMenuScriptNode, "Course Design", typeof(CoursePlansDownloadScript), null, null);

        // The designer and test nodes name Jumping. LoadCurrentScene replaces that with the
        // selected course design's scene when GameParams holds a design with a non-empty scene
        // name.
        Node<MenuNavigationItem> courseDesignerGameNode = AddNode(coursePlansDownloadCourseDesignMenuScriptNode, "Course Design", typeof(CourseDesignerGameMenuScript), "Jumping", null);
        courseDesignerGameNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> testCourseDesignGameNode = AddNode(courseDesignerGameNode, "Jumping", typeof(TestCourseDesignGameMenuScript), "Jumping", null);
        testCourseDesignGameNode.Value.reloadSceneRequired = true;
        testCourseDesignGameNode.Value.fadeSceneRequired = true;

        Node<MenuNavigationItem> listAnimalsCourseDesignMenuScriptNode = AddNode(testCourseDesignGameNode, "Horses", typeof(ListAnimalsMenuScript), null, null);
        listAnimalsCourseDesignMenuScriptNode.Value.pauseGameRequired = true;

        Node<MenuNavigationItem> publishCourseDesignMenuScriptNode = AddNode(testCourseDesignGameNode, "Publish Course Design", typeof(PublishCourseDesignMenuScript), null, null);
        publishCourseDesignMenuScriptNode.Value.pauseGameRequired = true;

        // Test and Present both carry the label Jumping under the designer node.
        // FindChildNodeByName returns the first match in ChildNodes, so a label lookup cannot
        // reach the second one; use its position instead.
        Node<MenuNavigationItem> publishReplaceCourseDesignGameNode = AddNode(courseDesignerGameNode, "Jumping", typeof(PresentCourseDesignMenuScript), "Jumping", null);
        publishReplaceCourseDesignGameNode.Value.reloadSceneRequired = true;
        publishReplaceCourseDesignGameNode.Value.fadeSceneRequired = true;

        // Course Plans repeats the download, designer, test and present chain under the image list
        // with its own node objects, so the two routes keep separate parents for GoBack.
        Node<MenuNavigationItem> listCourseDesignImagesMenuScriptNode = AddNode(listCourseDesignsMenuScriptNode, "Course Plans", typeof(ListCourseDesignImagesMenuScript), null, null);

        Node<MenuNavigationItem> coursePlansDownloadMenuScriptNode = AddNode(listCourseDesignImagesMenuScriptNode, "Course Plans", typeof(CoursePlansDownloadScript), null, null);

        Node<MenuNavigationItem> courseDesignerGameForJumpingNodeOnlyTestNode = AddNode(coursePlansDownloadMenuScriptNode, "Course Design", typeof(CourseDesignerGameMenuScript), "Jumping", null);
        courseDesignerGameForJumpingNodeOnlyTestNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> testCoursePlansGameNode = AddNode(courseDesignerGameForJumpingNodeOnlyTestNode, "Jumping", typeof(TestCourseDesignGameMenuScript), "Jumping", null);
        testCoursePlansGameNode.Value.reloadSceneRequired = true;
        testCoursePlansGameNode.Value.fadeSceneRequired = true;

        Node<MenuNavigationItem> listAnimalsCoursePlansMenuScriptNode = AddNode(testCoursePlansGameNode, "Horses", typeof(ListAnimalsMenuScript), null, null);
        listAnimalsCoursePlansMenuScriptNode.Value.pauseGameRequired = true;

        Node<MenuNavigationItem> publishCourseDesignForCoursePlansMenuScriptNode = AddNode(testCoursePlansGameNode, "Publish Course Design", typeof(PublishCourseDesignMenuScript), null, null);
        publishCourseDesignForCoursePlansMenuScriptNode.Value.pauseGameRequired = true;

        Node<MenuNavigationItem> presentCourseDesignGameNode = AddNode(courseDesignerGameForJumpingNodeOnlyTestNode, "Jumping", typeof(PresentCourseDesignMenuScript), "Jumping", null);
        presentCourseDesignGameNode.Value.reloadSceneRequired = true;
        presentCourseDesignGameNode.Value.fadeSceneRequired = true;



        //Art Design - painting
        Node<MenuNavigationItem> artMenuScriptNode = AddNode(mainMenuNode, "Art", typeof(CreateSceneAnimalsMenuScript), null, null);
        artMenuScriptNode.Value.reloadSceneRequired = true;

        // Art splits into ammunition items and animals, each ending in a paint entry and a manage
        // entry. These reuse the script types of the in-game lists but are separate nodes with no
        // pause flags.
        Node<MenuNavigationItem> listGameObjectsMenuScriptNode = AddNode(artMenuScriptNode, "Art", typeof(ListGameObjectTypesToPaint), null, null);
        listGameObjectsMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> listAmmunitionTypesMenuScriptNode = AddNode(listGameObjectsMenuScriptNode, "Art", typeof(ListAmmunitionItemTypesMenuScript), null, null);
        listAmmunitionTypesMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> listAmmunitionItemsMenuScriptNode = AddNode(listAmmunitionTypesMenuScriptNode, "Art", typeof(ListAmmunitionItemsMenuScript), null, null);
        listAmmunitionTypesMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> painterGameMenuScriptNode = AddNode(listAmmunitionItemsMenuScriptNode, "Paint", typeof(PainterGameMenuScript), null, null);
        painterGameMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> manageAmmunitionMenuScriptNode = AddNode(listAmmunitionItemsMenuScriptNode, "Manage Ammunition", typeof(ManageAmmunitionScript), null, null);
        manageAmmunitionMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> listAnimalsMenuScriptNode = AddNode(listGameObjectsMenuScriptNode, "Art", typeof(ListAnimalsMenuScript), null, null);

        Node<MenuNavigationItem> listPainterGameMenuScriptNode = AddNode(listAnimalsMenuScriptNode, "Paint", typeof(PainterGameMenuScript), null, null);
        listPainterGameMenuScriptNode.Value.reloadSceneRequired = true;


        Node<MenuNavigationItem> manageAnimalMenuScriptNode = AddNode(listAnimalsMenuScriptNode, "Manage Animal", typeof(ManageAnimalScript), null, null);
        manageAnimalMenuScriptNode.Value.reloadSceneRequired = true;



        //Settings
        Node<MenuNavigationItem> settingsMenuScriptNode = AddNode(mainMenuNode, "Settings", typeof(ShowJumpingSubMainMenuScript), null, null);

        // Each settings entry reloads the active scene, since none names a scene and each sets
        // reloadSceneRequired.
        Node<MenuNavigationItem> settingsControlsSettingsMenuScriptNode = AddNode(settingsMenuScriptNode, "Controls Settings", typeof(ControlsSettingsScript), null, null);
        settingsControlsSettingsMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> settingsAppSettingsMenuScriptNode = AddNode(settingsMenuScriptNode, "Preferences", typeof(ShowJumpingAppSettingsScript), null, null);
        settingsAppSettingsMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> howToPlayMenuScriptNode = AddNode(settingsMenuScriptNode, "How To Play", typeof(ShowJumpingHowToPlayScript), null, null);
        howToPlayMenuScriptNode.Value.reloadSceneRequired = true;


        Node<MenuNavigationItem> aboutMenuScriptNode = AddNode(settingsMenuScriptNode, "About", typeof(ShowJumpingAboutScript), null, null);
        aboutMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> createAccountMenuScriptNode = AddNode(settingsMenuScriptNode, "Create Account", typeof(CreateAccountScript), null, null);
        createAccountMenuScriptNode.Value.reloadSceneRequired = true;


        Node<MenuNavigationItem> feedbackMenuScriptNode = AddNode(settingsMenuScriptNode, "Feedback", typeof(ShowJumpingFeedbackScript), null, null);
        feedbackMenuScriptNode.Value.reloadSceneRequired = true;



        //Breeds
        Node<MenuNavigationItem> paddocksMenuScriptNode = AddNode(mainMenuNode, "Breeds", typeof(ShowJumpingPaddocksMenuScript), null, null);
        // Top-level Breeds reuses AddPaddockNodes. Its paddock menus point at the same game node
        // as the in-game Breeds list and, unlike those, also set fadeSceneRequired.
        paddocksMenuScriptNode.Value.reloadSceneRequired = true;

        foreach (Node<MenuNavigationItem> node in AddPaddockNodes(paddocksMenuScriptNode, null))
        {
            node.AddChildNode(showJumpingGameMenuScriptNode);
            node.Value.fadeSceneRequired = true;
        }

        //Riders
        Node<MenuNavigationItem> ridersNode = AddNode(mainMenuNode, "Riders", typeof(CreateSceneAnimalsMenuScript), null, null);
        ridersNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> ridersListAnimalsMenuScriptNode = AddNode(ridersNode, "Riders", typeof(ListAnimalsMenuScript), null, null);
        // Riders reuses ListAnimalsMenuScript, the script of the in-game Horses and Riders lists,
        // here without a pause flag.
        ridersListAnimalsMenuScriptNode.Value.reloadSceneRequired = true;



        //Ammunition
        Node<MenuNavigationItem> ammunitionNode = AddNode(mainMenuNode, "Ammunition", typeof(CreateAmmunitionMenuScript), null, null);
        ammunitionNode.Value.reloadSceneRequired = true;


        Node<MenuNavigationItem> listItemTypesMenuScriptNode = AddNode(ammunitionNode, "Ammunition", typeof(ListAmmunitionItemTypesMenuScript), null, null);
        listItemTypesMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> listItemsMenuScriptNode = AddNode(listItemTypesMenuScriptNode, "Ammunition Items", typeof(ListAmmunitionItemsMenuScript), null, null);






        //Competitions
        Node<MenuNavigationItem> competitionsNode = AddNode(mainMenuNode, "Competitions", typeof(CreateSceneAnimalsMenuScript), null, null);
        competitionsNode.Value.reloadSceneRequired = true;

        // The competition menu branches to My Competitions (course choice then Create, or Manage
        // then Invite), to entering with a chosen horse, and to results, notifications and
        // discussions.
        Node<MenuNavigationItem> competitionMainMenuScriptNode = AddNode(competitionsNode, "Competitions", typeof(CompetitionMainMenuScript), null, null);

        Node<MenuNavigationItem> listMyCompetitionsMenuScriptNode = AddNode(competitionMainMenuScriptNode, "My Competitions", typeof(ListMyCompetitionsMenuScript), null, null);

        Node<MenuNavigationItem> competitionCourseDesignsMenuScriptNode = AddNode(listMyCompetitionsMenuScriptNode, "Course Design for Competition", typeof(ListCourseDesignsMenuScript), null, null);

        Node<MenuNavigationItem> createCompetitionMenuScriptNode = AddNode(competitionCourseDesignsMenuScriptNode, "Create Competition", typeof(CreateCompetitionMenuScript), null, null);

        Node<MenuNavigationItem> manageMyCompetitionMenuScriptNode = AddNode(listMyCompetitionsMenuScriptNode, "Manage Competition", typeof(ManageMyCompetitionMenuScript), null, null);

        Node<MenuNavigationItem> listPlayersToInviteToCompetitionMenuScriptNode = AddNode(manageMyCompetitionMenuScriptNode, "Invite Players", typeof(ListPlayersToInviteToCompetitionMenuScript), null, null);

        Node<MenuNavigationItem> listAnimalsAndCompetitionsMenuScriptNode = AddNode(competitionMainMenuScriptNode, "Choose Horse to Enter Competitions", typeof(ListAnimalsMenuScript), null, null);

        Node<MenuNavigationItem> listCompetitionsICanPlayMenuScriptNode = AddNode(listAnimalsAndCompetitionsMenuScriptNode, "Enter Competition", typeof(ListCompetitionsICanPlayMenuScript), null, null);

        Node<MenuNavigationItem> enterCompetitionMenuScriptNode = AddNode(listCompetitionsICanPlayMenuScriptNode, "Enter Competition", typeof(EnterCompetitionMenuScript), null, null);
        enterCompetitionMenuScriptNode.Value.reloadSceneRequired = true;

        // Compete! names Jumping, so LoadCurrentScene may swap in the selected course design's
        // scene before loading.
        Node<MenuNavigationItem> showJumpingCompetitionGameMenuScriptNode = AddNode(enterCompetitionMenuScriptNode, "Compete!", typeof(ShowJumpingCompetitionGameMenuScript), "Jumping", null);
        showJumpingCompetitionGameMenuScriptNode.Value.reloadSceneRequired = true;
        showJumpingCompetitionGameMenuScriptNode.Value.fadeSceneRequired = true;


        Node<MenuNavigationItem> listCompetitionsForResultsMenuScriptNode = AddNode(competitionMainMenuScriptNode, "Competition Results", typeof(ListCompetitionsForResultsMenuScript), null, null);

        Node<MenuNavigationItem> notificationsMenuScriptNode = AddNode(competitionMainMenuScriptNode, "Notifications", typeof(ListNotificationsMenuScript), null, null);
        notificationsMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> listDiscussionsMenuScriptNode = AddNode(competitionMainMenuScriptNode, "Public Discussions", typeof(ListPublicDiscussionsMenuScript), null, null);
        listDiscussionsMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> responseAnimalMenuScriptNode = AddNode(notificationsMenuScriptNode, "Horse for Competition", typeof(ListAnimalsMenuScript), null, null);
        // Notifications lead to a second, separate enter-and-compete chain, so GoBack from that
        // Compete! node climbs through the notification nodes rather than through the competition
        // list.
        responseAnimalMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> responseEnterCompetitionMenuScriptNode = AddNode(responseAnimalMenuScriptNode, "Enter Competition", typeof(EnterCompetitionMenuScript), null, null);
        responseEnterCompetitionMenuScriptNode.Value.reloadSceneRequired = true;

        Node<MenuNavigationItem> responseShowJumpingCompetitionGameMenuScriptNode = AddNode(responseEnterCompetitionMenuScriptNode, "Compete!", typeof(ShowJumpingCompetitionGameMenuScript), "Jumping", null);
        responseShowJumpingCompetitionGameMenuScriptNode.Value.reloadSceneRequired = true;
        responseShowJumpingCompetitionGameMenuScriptNode.Value.fadeSceneRequired = true;

        // The path wraps the same node objects, so the Feedback node added after this still joins
        // the main menu's children and is reachable.
        MenuNavigationPath path = new MenuNavigationPath(items);

        Node<MenuNavigationItem> listFeedbackMenuNode = AddNode(mainMenuNode, "Feedback", typeof(ShowJumpingFeedbackScript), null, null);
        listFeedbackMenuNode.Value.reloadSceneRequired = true;

        return path;
    }

    /// <summary>
    /// Jumpy Horse variant: a smaller tree whose root and play node both name JumpyHorseMainMenu
    /// and differ in background image name. Each paddock gets its own Let's Jump node instead of
    /// sharing one.
    /// </summary>
    private static MenuNavigationPath CreateJumpyHorseNavigationPath()
    {
        NodeList<MenuNavigationItem> items = new NodeList<MenuNavigationItem>();

        Node<MenuNavigationItem> mainMenuNode = AddNode(null, "", typeof(JumpyHorseMainMenuScript), "JumpyHorseMainMenu", "JumpyHorseMainScreen");
        items.Add(mainMenuNode);

        // With no reload flag, stepping here from the root keeps JumpyHorseMainMenu loaded when it
        // is already active.
        Node<MenuNavigationItem> jumpingNode = AddNode(mainMenuNode, "", typeof(CreateSceneAnimalsMenuScript), "JumpyHorseMainMenu", "JumpyHorseMainScreen1");

        Node<MenuNavigationItem> jumpingGameMenuScriptNode = AddNode(jumpingNode, "Let's Jump", typeof(LetsJumpGameMenuScript), "Jumping", null);
        jumpingGameMenuScriptNode.Value.reloadSceneRequired = true;

        // These entries need no variables: nothing is attached under them, and AddNode has already
        // linked them to the root.
        AddNode(mainMenuNode, "Controls", typeof(ControlsSettingsScript), null, null);

        AddNode(mainMenuNode, "Settings", typeof(JumpyHorseAppSettingsScript), null, "JumpyHorseMainScreen1");

        AddNode(mainMenuNode, "About", typeof(JumpyHorseAboutScript), null, "JumpyHorseMainScreen1");

        Node<MenuNavigationItem> feedbackMenuScriptNode = AddNode(mainMenuNode, "Feedback", typeof(JumpyHorseFeedbackScript), null, "JumpyHorseMainScreen1");

        // Horse Breeds names JumpyHorseMainMenu, so entering it loads that scene only when a
        // different one is active.
        Node<MenuNavigationItem> paddocksMenuScriptNode = AddNode(mainMenuNode, "Horse Breeds", typeof(ShowJumpingPaddocksMenuScript), "JumpyHorseMainMenu", null);
        // Each paddock leads into a game node of its own, so that Back returns to it, and fades when its scene loads.
        foreach (Node<MenuNavigationItem> node in AddPaddockNodes(paddocksMenuScriptNode, null))
        {
            AddNode(node, "Let's Jump", typeof(LetsJumpGameMenuScript), "Jumping", null).Value.reloadSceneRequired = true;
            node.Value.fadeSceneRequired = true;
        }

        MenuNavigationPath path = new MenuNavigationPath(items);
        return path;
    }

    /// <summary>
    /// Adds ten breed branches under rootNode. Each is a creation node that names the breed's
    /// paddock scene and carries the given background name, with the breed's paddock menu as its
    /// child. The method returns the ten paddock menu nodes, not the creation nodes, so callers
    /// attach whatever follows a paddock. Every creation node has an empty label, so
    /// FindChildNodeByName(rootNode, "") returns only the first; use positions instead.
    /// </summary>
    protected static List<Node<MenuNavigationItem>> AddPaddockNodes(Node<MenuNavigationItem> rootNode, string createAnimalsBackgroundTextureName)
    {

        List<Node<MenuNavigationItem>> nodes = new List<Node<MenuNavigationItem>>();
        Node<MenuNavigationItem> createAppaloosaNode = AddNode(rootNode, "", typeof(CreateSceneAnimalsMenuScript), "AppaloosaPaddock", createAnimalsBackgroundTextureName);
        // Both nodes of a breed name the same paddock scene and set reloadSceneRequired. Moving
        // from the creation node to its paddock menu therefore reloads that scene instead of
        // skipping it as already active.
        createAppaloosaNode.Value.reloadSceneRequired = true;
        Node<MenuNavigationItem> AppaloosaPaddockMenuScriptNode = AddNode(createAppaloosaNode, "Appaloosa", typeof(PaddockMenuScript), "AppaloosaPaddock", null);
        AppaloosaPaddockMenuScriptNode.Value.reloadSceneRequired = true;
        nodes.Add(AppaloosaPaddockMenuScriptNode);

        Node<MenuNavigationItem> createArabianNode = AddNode(rootNode, "", typeof(CreateSceneAnimalsMenuScript), "ArabianPaddock", createAnimalsBackgroundTextureName);
        createArabianNode.Value.reloadSceneRequired = true;
        Node<MenuNavigationItem> arabianPaddockMenuScriptNode = AddNode(createArabianNode, "Arabian", typeof(PaddockMenuScript), "ArabianPaddock", null);
        arabianPaddockMenuScriptNode.Value.reloadSceneRequired = true;
        nodes.Add(arabianPaddockMenuScriptNode);

        Node<MenuNavigationItem> createHanoverianNode = AddNode(rootNode, "", typeof(CreateSceneAnimalsMenuScript), "HanoverianPaddock", createAnimalsBackgroundTextureName);
        createHanoverianNode.Value.reloadSceneRequired = true;
        Node<MenuNavigationItem> hanoverianPaddockMenuScriptNode = AddNode(createHanoverianNode, "Hanoverian", typeof(PaddockMenuScript), "HanoverianPaddock", null);
        hanoverianPaddockMenuScriptNode.Value.reloadSceneRequired = true;
        nodes.Add(hanoverianPaddockMenuScriptNode);

        Node<MenuNavigationItem> createMustangNode = AddNode(rootNode, "", typeof(CreateSceneAnimalsMenuScript), "MustangPaddock", createAnimalsBackgroundTextureName);
        createMustangNode.Value.reloadSceneRequired = true;
        Node<MenuNavigationItem> mustangPaddockMenuScriptNode = AddNode(createMustangNode, "Mustang", typeof(PaddockMenuScript), "MustangPaddock", null);
        mustangPaddockMenuScriptNode.Value.reloadSceneRequired = true;
        nodes.Add(mustangPaddockMenuScriptNode);

        Node<MenuNavigationItem> createShetlandPonyNode = AddNode(rootNode, "", typeof(CreateSceneAnimalsMenuScript), "ShetlandPonyPaddock", createAnimalsBackgroundTextureName);
        createShetlandPonyNode.Value.reloadSceneRequired = true;
        Node<MenuNavigationItem> shetlandPonyPaddockMenuScriptNode = AddNode(createShetlandPonyNode, "Shetland Pony", typeof(PaddockMenuScript), "ShetlandPonyPaddock", null);
        shetlandPonyPaddockMenuScriptNode.Value.reloadSceneRequired = true;
        nodes.Add(shetlandPonyPaddockMenuScriptNode);

        Node<MenuNavigationItem> createShireNode = AddNode(rootNode, "", typeof(CreateSceneAnimalsMenuScript), "ShirePaddock", createAnimalsBackgroundTextureName);
        createShireNode.Value.reloadSceneRequired = true;
        Node<MenuNavigationItem> shirePaddockMenuScriptNode = AddNode(createShireNode, "Shire", typeof(PaddockMenuScript), "ShirePaddock", null);
        shirePaddockMenuScriptNode.Value.reloadSceneRequired = true;
        nodes.Add(shirePaddockMenuScriptNode);

        Node<MenuNavigationItem> createThoroughbredNode = AddNode(rootNode, "", typeof(CreateSceneAnimalsMenuScript), "ThoroughbredPaddock", createAnimalsBackgroundTextureName);
        createThoroughbredNode.Value.reloadSceneRequired = true;
        Node<MenuNavigationItem> thoroughbredPaddockMenuScriptNode = AddNode(createThoroughbredNode, "Thoroughbred", typeof(PaddockMenuScript), "ThoroughbredPaddock", null);
        thoroughbredPaddockMenuScriptNode.Value.reloadSceneRequired = true;
        nodes.Add(thoroughbredPaddockMenuScriptNode);

        Node<MenuNavigationItem> createUnicornNode = AddNode(rootNode, "", typeof(CreateSceneAnimalsMenuScript), "UnicornPaddock", createAnimalsBackgroundTextureName);
        createUnicornNode.Value.reloadSceneRequired = true;
        Node<MenuNavigationItem> unicornPaddockMenuScriptNode = AddNode(createUnicornNode, "Unicorn", typeof(PaddockMenuScript), "UnicornPaddock", null);
        unicornPaddockMenuScriptNode.Value.reloadSceneRequired = true;
        nodes.Add(unicornPaddockMenuScriptNode);

        Node<MenuNavigationItem> createZebraNode = AddNode(rootNode, "", typeof(CreateSceneAnimalsMenuScript), "ZebraPaddock", createAnimalsBackgroundTextureName);
        createZebraNode.Value.reloadSceneRequired = true;
        Node<MenuNavigationItem> zebraPaddockMenuScriptNode = AddNode(createZebraNode, "Zebra", typeof(PaddockMenuScript), "ZebraPaddock", null);
        zebraPaddockMenuScriptNode.Value.reloadSceneRequired = true;
        nodes.Add(zebraPaddockMenuScriptNode);


        Node<MenuNavigationItem> createSportHorsesPaddockNode = AddNode(rootNode, "", typeof(CreateSceneAnimalsMenuScript), "SportHorsesPaddock", createAnimalsBackgroundTextureName);
        createSportHorsesPaddockNode.Value.reloadSceneRequired = true;
        // Sport Horses is the one breed whose menu uses SportHorsesPaddockMenuScript instead of
        // PaddockMenuScript.
        Node<MenuNavigationItem> sportHorsesPaddockMenuScriptNode = AddNode(createSportHorsesPaddockNode, "Sport Horses", typeof(SportHorsesPaddockMenuScript), "SportHorsesPaddock", null);
        sportHorsesPaddockMenuScriptNode.Value.reloadSceneRequired = true;
        nodes.Add(sportHorsesPaddockMenuScriptNode);

        return nodes;
    }


    /// <summary>
    /// Creates a node with its parent passed to the Node constructor, wraps a new
    /// MenuNavigationItem, and links the node as a child of parent so GoNext can reach it. A null
    /// parent makes a root that is linked nowhere. AddNode never touches items, so the factories
    /// add their roots to it themselves.
    /// </summary>
    protected static Node<MenuNavigationItem> AddNode(Node<MenuNavigationItem> parent, string label, System.Type menuScriptType, string sceneName, string backgroundImageName)
    {
        Node<MenuNavigationItem> node = new Node<MenuNavigationItem>(parent);
        node.Value = new MenuNavigationItem(label, menuScriptType, sceneName, backgroundImageName);
        if (parent != null)
        {
            parent.AddChildNode(node);
        }
        return node;
    }




    /// <summary>
    /// Returns the first child whose label equals childLabel, or null when none does. string.Equals
    /// on two strings is ordinal and case-sensitive, so "horses" does not match "Horses", and a
    /// null childLabel matches only a child whose label is null.
    /// </summary>
    public static Node<MenuNavigationItem> FindChildNodeByName(Node<MenuNavigationItem> rootNode, string childLabel)
    {
        foreach (Node<MenuNavigationItem> childNode in rootNode.ChildNodes)
        {
            if (string.Equals(childLabel, childNode.Value.label))
            {
                return childNode;
            }
        }

        return null;
    }


    //find the index of the menu button so that it can be clicked with the enter key
    public static int FindChildNodeIndexByName(Node<MenuNavigationItem> rootNode, string childLabel)
    {
        // Counts positions in the same ChildNodes order that GoNext indexes, so the result can be
        // passed straight to GoNext. The first matching label wins; for two children labelled
        // Jumping, the earlier position is reported.
        int index = 0;
        foreach (Node<MenuNavigationItem> childNode in rootNode.ChildNodes)
        {
            if (string.Equals(childLabel, childNode.Value.label))
            {
                return index;
            }
            index++;
        }

        // GoNext's bounds check rejects -1, logging a message and leaving the path where it is.
        return -1; //not found
    }
}
