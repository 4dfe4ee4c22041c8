/*
 * Gives fixed integer codes for user rights as compile-time constants on one static class, so
 * other code can test or pass a right by name instead of a bare number. There are no methods, no
 * state and no call order, only values the compiler copies into every place that reads them. Most
 * names are the value with a _Right_ prefix. A few carry descriptive names, and two of those,
 * declared after the marked region, repeat values already present in it. Values rise from 500 to
 * 371963 in separated bands, with many unused numbers between and within them.
 */
namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    ///     Jogosultsagok kodjai
    /// </summary>
    public static class UserRightCodes
    {
        #region GENERATED CODE
        /// <summary>
        /// LoginRight is the only constant below 508, so the numbers 501 to 507 have no constant
        /// and a right stored under one of them can only be written as a literal. Every member is
        /// const, so its value is baked into each compiled caller. Changing it here has no effect
        /// on an already built assembly until that assembly is recompiled.
        /// </summary>
        public const int LoginRight = 500;
        /// <summary>
        /// Each _Right_ name ends in its own value, and this holds entry by entry through the
        /// region, so the name alone tells the number. Changing a value without renaming breaks
        /// that match silently. Renaming instead breaks every caller that uses the old name, which
        /// at least shows up as a compile error.
        /// </summary>
        public const int _Right_508 = 508;
        public const int _Right_509 = 509;
        public const int _Right_510 = 510;
        public const int _Right_511 = 511;
        public const int _Right_512 = 512;
        /// <summary>
        /// Descriptive names sit in the same numeric sequence as the numbered ones, with 513 and
        /// 514 adjacent. Because they are constants, they can be used directly as switch case
        /// labels, attribute arguments and optional parameter defaults, which static readonly
        /// fields could not.
        /// </summary>
        public const int ViewDocuments = 513;
        public const int EditDocuments = 514;
        public const int _Right_515 = 515;
        /// <summary>
        /// 516 is skipped here, and 527 is skipped further on. The list is not contiguous, so code
        /// must not loop over a numeric range assuming each number in it has a constant.
        /// </summary>
        public const int _Right_517 = 517;
        public const int _Right_518 = 518;
        public const int _Right_519 = 519;
        public const int _Right_520 = 520;
        public const int _Right_521 = 521;
        public const int _Right_522 = 522;
        public const int _Right_523 = 523;
        public const int _Right_524 = 524;
        public const int _Right_525 = 525;
        public const int _Right_526 = 526;
        /// <summary>
        /// 528 is also the value of DeleteFile, declared after the region. Because two names share
        /// one value, a single switch cannot list both as case labels, since the compiler rejects
        /// duplicate case values. A reflection lookup from 528 back to a member name finds two
        /// matching fields.
        /// </summary>
        public const int _Right_528 = 528;
        public const int _Right_529 = 529;
        public const int _Right_530 = 530;
        public const int _Right_531 = 531;
        public const int _Right_532 = 532;
        public const int _Right_533 = 533;
        public const int _Right_534 = 534;
        public const int _Right_535 = 535;
        public const int _Right_536 = 536;
        public const int _Right_537 = 537;
        public const int _Right_538 = 538;
        public const int _Right_539 = 539;
        public const int _Right_540 = 540;
        public const int _Right_541 = 541;
        /// <summary>
        /// Nothing is defined from 542 to 547 inclusive, and 548 resumes the run.
        /// </summary>
        public const int _Right_548 = 548;
        public const int _Right_549 = 549;
        public const int _Right_550 = 550;
        public const int _Right_551 = 551;
        /// <summary>
        /// 552 and 554 are skipped around this entry, and 560 and 565 are skipped a few lines on.
        /// </summary>
        public const int _Right_553 = 553;
        public const int _Right_555 = 555;
        public const int _Right_556 = 556;
        public const int _Right_557 = 557;
        public const int _Right_558 = 558;
        public const int _Right_559 = 559;
        public const int _Right_561 = 561;
        public const int _Right_562 = 562;
        public const int _Right_563 = 563;
        public const int _Right_564 = 564;
        public const int _Right_566 = 566;
        public const int _Right_567 = 567;
        public const int _Right_568 = 568;
        public const int _Right_569 = 569;
        public const int _Right_570 = 570;
        public const int _Right_571 = 571;
        public const int _Right_572 = 572;
        public const int _Right_573 = 573;
        public const int _Right_574 = 574;
        public const int _Right_575 = 575;
        public const int _Right_576 = 576;
        /// <summary>
        /// After 576 the run thins out: 587, 589 and 591 stand alone before the jump to 650.
        /// </summary>
        public const int _Right_587 = 587;
        public const int _Right_589 = 589;
        public const int _Right_591 = 591;
        /// <summary>
        /// 650 starts an unbroken run up to 685; 686 is absent.
        /// </summary>
        public const int _Right_650 = 650;
        public const int _Right_651 = 651;
        public const int _Right_652 = 652;
        public const int _Right_653 = 653;
        public const int _Right_654 = 654;
        public const int _Right_655 = 655;
        public const int _Right_656 = 656;
        public const int _Right_657 = 657;
        public const int _Right_658 = 658;
        public const int _Right_659 = 659;
        public const int _Right_660 = 660;
        public const int _Right_661 = 661;
        public const int _Right_662 = 662;
        public const int _Right_663 = 663;
        public const int _Right_664 = 664;
        public const int _Right_665 = 665;
        public const int _Right_666 = 666;
        public const int _Right_667 = 667;
        public const int _Right_668 = 668;
        public const int _Right_669 = 669;
        public const int _Right_670 = 670;
        public const int _Right_671 = 671;
        public const int _Right_672 = 672;
        public const int _Right_673 = 673;
        public const int _Right_674 = 674;
        public const int _Right_675 = 675;
        public const int _Right_676 = 676;
        public const int _Right_677 = 677;
        public const int _Right_678 = 678;
        public const int _Right_679 = 679;
        public const int _Right_680 = 680;
        public const int _Right_681 = 681;
        public const int _Right_682 = 682;
        public const int _Right_683 = 683;
        public const int _Right_684 = 684;
        public const int _Right_685 = 685;
        public const int _Right_687 = 687;
        public const int _Right_688 = 688;
        public const int _Right_689 = 689;
        public const int _Right_690 = 690;
        public const int _Right_691 = 691;
        public const int _Right_692 = 692;
        public const int _Right_693 = 693;
        public const int _Right_694 = 694;
        public const int _Right_695 = 695;
        public const int _Right_696 = 696;
        public const int _Right_697 = 697;
        public const int _Right_698 = 698;
        public const int _Right_699 = 699;
        public const int _Right_700 = 700;
        public const int _Right_701 = 701;
        public const int _Right_702 = 702;
        public const int _Right_703 = 703;
        public const int _Right_704 = 704;
        public const int _Right_705 = 705;
        public const int _Right_706 = 706;
        public const int _Right_707 = 707;
        public const int _Right_708 = 708;
        public const int _Right_709 = 709;
        public const int _Right_710 = 710;
        public const int _Right_711 = 711;
        public const int _Right_712 = 712;
        public const int _Right_713 = 713;
        public const int _Right_714 = 714;
        public const int _Right_715 = 715;
        public const int _Right_716 = 716;
        public const int _Right_717 = 717;
        public const int _Right_718 = 718;
        public const int _Right_719 = 719;
        public const int _Right_720 = 720;
        public const int _Right_721 = 721;
        public const int _Right_722 = 722;
        public const int _Right_723 = 723;
        public const int _Right_724 = 724;
        public const int _Right_725 = 725;
        public const int _Right_726 = 726;
        public const int _Right_727 = 727;
        public const int _Right_728 = 728;
        public const int _Right_729 = 729;
        public const int _Right_730 = 730;
        public const int _Right_731 = 731;
        public const int _Right_732 = 732;
        public const int _Right_733 = 733;
        public const int _Right_734 = 734;
        public const int _Right_735 = 735;
        public const int _Right_736 = 736;
        public const int _Right_737 = 737;
        public const int _Right_738 = 738;
        public const int _Right_739 = 739;
        public const int _Right_740 = 740;
        /// <summary>
        /// 741 has no constant, and the run resumes at 742.
        /// </summary>
        public const int _Right_742 = 742;
        public const int _Right_743 = 743;
        public const int _Right_744 = 744;
        public const int _Right_745 = 745;
        public const int _Right_746 = 746;
        public const int _Right_747 = 747;
        public const int _Right_748 = 748;
        public const int _Right_749 = 749;
        public const int _Right_750 = 750;
        public const int _Right_751 = 751;
        public const int _Right_752 = 752;
        public const int _Right_753 = 753;
        public const int _Right_754 = 754;
        /// <summary>
        /// Codes 755 to 760 are absent before this entry, and 766 to 772 are absent after 765.
        /// </summary>
        public const int _Right_761 = 761;
        public const int _Right_762 = 762;
        public const int _Right_763 = 763;
        public const int _Right_764 = 764;
        public const int _Right_765 = 765;
        public const int _Right_773 = 773;
        public const int _Right_774 = 774;
        public const int _Right_775 = 775;
        public const int _Right_776 = 776;
        public const int _Right_777 = 777;
        public const int _Right_778 = 778;
        public const int _Right_779 = 779;
        public const int _Right_780 = 780;
        public const int _Right_781 = 781;
        public const int _Right_782 = 782;
        public const int _Right_783 = 783;
        public const int _Right_785 = 785;
        public const int _Right_786 = 786;
        public const int _Right_787 = 787;
        public const int _Right_788 = 788;
        public const int _Right_789 = 789;
        public const int _Right_790 = 790;
        public const int _Right_791 = 791;
        public const int _Right_792 = 792;
        /// <summary>
        /// Nothing is defined from 793 to 800 here, or from 807 to 816 after 806.
        /// </summary>
        public const int _Right_801 = 801;
        public const int _Right_802 = 802;
        public const int _Right_803 = 803;
        public const int _Right_804 = 804;
        public const int _Right_805 = 805;
        public const int _Right_806 = 806;
        public const int _Right_817 = 817;
        public const int _Right_818 = 818;
        public const int _Right_819 = 819;
        public const int _Right_820 = 820;
        public const int _Right_821 = 821;
        public const int _Right_822 = 822;
        public const int _Right_823 = 823;
        public const int _Right_824 = 824;
        public const int _Right_825 = 825;
        public const int _Right_826 = 826;
        public const int _Right_827 = 827;
        public const int _Right_828 = 828;
        public const int _Right_829 = 829;
        public const int _Right_830 = 830;
        public const int _Right_831 = 831;
        public const int _Right_832 = 832;
        public const int _Right_833 = 833;
        public const int _Right_834 = 834;
        public const int _Right_835 = 835;
        public const int _Right_836 = 836;
        public const int _Right_838 = 838;
        /// <summary>
        /// ViewFile takes 839, between the numbered 838 and 840; 837 has no constant.
        /// </summary>
        public const int ViewFile = 839;
        /// <summary>
        /// 840 is also the value of DeleteVersion below the region, so the same duplicate-value
        /// rules as for 528 apply. One switch can hold only one of the two as a case label.
        /// </summary>
        public const int _Right_840 = 840;
        public const int _Right_841 = 841;
        public const int _Right_842 = 842;
        public const int _Right_843 = 843;
        public const int _Right_844 = 844;
        public const int _Right_845 = 845;
        public const int _Right_846 = 846;
        public const int _Right_847 = 847;
        public const int _Right_848 = 848;
        public const int _Right_849 = 849;
        public const int _Right_850 = 850;
        public const int _Right_851 = 851;
        public const int _Right_852 = 852;
        public const int _Right_853 = 853;
        public const int _Right_854 = 854;
        public const int _Right_855 = 855;
        public const int _Right_856 = 856;
        public const int _Right_857 = 857;
        public const int _Right_858 = 858;
        public const int _Right_859 = 859;
        public const int _Right_860 = 860;
        public const int _Right_861 = 861;
        public const int _Right_862 = 862;
        public const int _Right_863 = 863;
        public const int _Right_864 = 864;
        public const int _Right_865 = 865;
        public const int _Right_866 = 866;
        public const int _Right_867 = 867;
        public const int _Right_868 = 868;
        public const int _Right_869 = 869;
        public const int _Right_870 = 870;
        public const int _Right_871 = 871;
        public const int _Right_872 = 872;
        public const int _Right_873 = 873;
        public const int _Right_874 = 874;
        public const int _Right_875 = 875;
        public const int _Right_876 = 876;
        public const int _Right_877 = 877;
        public const int _Right_878 = 878;
        public const int _Right_879 = 879;
        public const int _Right_880 = 880;
        public const int _Right_881 = 881;
        public const int _Right_882 = 882;
        public const int _Right_883 = 883;
        public const int _Right_884 = 884;
        public const int _Right_885 = 885;
        public const int _Right_886 = 886;
        public const int _Right_887 = 887;
        public const int _Right_888 = 888;
        public const int _Right_889 = 889;
        public const int _Right_890 = 890;
        public const int _Right_891 = 891;
        public const int _Right_892 = 892;
        public const int _Right_893 = 893;
        public const int _Right_894 = 894;
        public const int _Right_895 = 895;
        public const int _Right_896 = 896;
        public const int _Right_897 = 897;
        public const int _Right_898 = 898;
        public const int _Right_899 = 899;
        /// <summary>
        /// Codes 900 to 903 are not defined.
        /// </summary>
        public const int _Right_904 = 904;
        public const int _Right_905 = 905;
        public const int _Right_906 = 906;
        public const int _Right_907 = 907;
        public const int _Right_908 = 908;
        public const int _Right_909 = 909;
        public const int _Right_910 = 910;
        public const int _Right_911 = 911;
        public const int _Right_912 = 912;
        public const int _Right_913 = 913;
        public const int _Right_914 = 914;
        public const int _Right_915 = 915;
        public const int _Right_916 = 916;
        public const int _Right_917 = 917;
        public const int _Right_918 = 918;
        public const int _Right_919 = 919;
        public const int _Right_920 = 920;
        public const int _Right_921 = 921;
        public const int _Right_922 = 922;
        public const int _Right_923 = 923;
        public const int _Right_924 = 924;
        public const int _Right_925 = 925;
        public const int _Right_926 = 926;
        public const int _Right_927 = 927;
        public const int _Right_928 = 928;
        /// <summary>
        /// Codes 929 to 937 are not defined.
        /// </summary>
        public const int _Right_938 = 938;
        public const int _Right_939 = 939;
        public const int _Right_940 = 940;
        public const int _Right_941 = 941;
        public const int _Right_942 = 942;
        public const int _Right_943 = 943;
        public const int _Right_944 = 944;
        public const int _Right_950 = 950;
        public const int _Right_951 = 951;
        public const int _Right_952 = 952;
        public const int _Right_953 = 953;
        public const int _Right_954 = 954;
        public const int _Right_958 = 958;
        public const int _Right_959 = 959;
        /// <summary>
        /// The first band ends at 959, and this line opens a second band starting at 1247, with
        /// nothing defined from 960 to 1246.
        /// </summary>
        public const int _Right_1247 = 1247;
        public const int _Right_1248 = 1248;
        public const int _Right_1249 = 1249;
        public const int _Right_1250 = 1250;
        public const int _Right_1251 = 1251;
        /// <summary>
        /// Runs of five consecutive codes recur here: 1247 to 1251, 1264 to 1268, 1274 to 1278 and
        /// 1284 to 1288. Each group is separated from the next by unused numbers.
        /// </summary>
        public const int _Right_1264 = 1264;
        public const int _Right_1265 = 1265;
        public const int _Right_1266 = 1266;
        public const int _Right_1267 = 1267;
        public const int _Right_1268 = 1268;
        public const int _Right_1274 = 1274;
        public const int _Right_1275 = 1275;
        public const int _Right_1276 = 1276;
        public const int _Right_1277 = 1277;
        public const int _Right_1278 = 1278;
        public const int _Right_1284 = 1284;
        public const int _Right_1285 = 1285;
        public const int _Right_1286 = 1286;
        public const int _Right_1287 = 1287;
        public const int _Right_1288 = 1288;
        public const int _Right_1296 = 1296;
        public const int _Right_1297 = 1297;
        /// <summary>
        /// From 1322 the codes are mostly isolated singles or short runs rather than blocks.
        /// </summary>
        public const int _Right_1322 = 1322;
        public const int _Right_1324 = 1324;
        public const int _Right_1331 = 1331;
        public const int _Right_1333 = 1333;
        public const int _Right_1336 = 1336;
        public const int _Right_1353 = 1353;
        public const int _Right_1364 = 1364;
        public const int _Right_1365 = 1365;
        public const int _Right_1367 = 1367;
        public const int _Right_1369 = 1369;
        public const int _Right_1371 = 1371;
        public const int _Right_1389 = 1389;
        public const int _Right_1390 = 1390;
        public const int _Right_1391 = 1391;
        public const int _Right_1392 = 1392;
        public const int _Right_1393 = 1393;
        public const int _Right_1396 = 1396;
        public const int _Right_1402 = 1402;
        public const int _Right_1403 = 1403;
        public const int _Right_1404 = 1404;
        public const int _Right_1405 = 1405;
        public const int _Right_1406 = 1406;
        public const int _Right_1410 = 1410;
        public const int _Right_1417 = 1417;
        public const int _Right_1418 = 1418;
        public const int _Right_1419 = 1419;
        public const int _Right_1420 = 1420;
        public const int _Right_1421 = 1421;
        public const int _Right_1423 = 1423;
        public const int _Right_1426 = 1426;
        public const int _Right_1427 = 1427;
        public const int _Right_1436 = 1436;
        public const int _Right_1437 = 1437;
        public const int _Right_1438 = 1438;
        public const int _Right_1448 = 1448;
        public const int _Right_1449 = 1449;
        public const int _Right_1451 = 1451;
        public const int _Right_1454 = 1454;
        public const int _Right_1456 = 1456;
        /// <summary>
        /// A run of ten consecutive codes, 1554 to 1563, closes the second band.
        /// </summary>
        public const int _Right_1554 = 1554;
        public const int _Right_1555 = 1555;
        public const int _Right_1556 = 1556;
        public const int _Right_1557 = 1557;
        public const int _Right_1558 = 1558;
        public const int _Right_1559 = 1559;
        public const int _Right_1560 = 1560;
        public const int _Right_1561 = 1561;
        public const int _Right_1562 = 1562;
        public const int _Right_1563 = 1563;
        /// <summary>
        /// A third band starts at 2115, after nothing from 1564 to 2114.
        /// </summary>
        public const int _Right_2115 = 2115;
        public const int _Right_2128 = 2128;
        public const int _Right_2129 = 2129;
        public const int _Right_2130 = 2130;
        public const int _Right_2131 = 2131;
        public const int _Right_2132 = 2132;
        public const int _Right_2144 = 2144;
        public const int _Right_2145 = 2145;
        public const int _Right_2146 = 2146;
        public const int _Right_2147 = 2147;
        public const int _Right_2148 = 2148;
        public const int _Right_2149 = 2149;
        public const int _Right_2150 = 2150;
        public const int _Right_2151 = 2151;
        public const int _Right_2152 = 2152;
        public const int _Right_2153 = 2153;
        public const int _Right_2154 = 2154;
        public const int _Right_2155 = 2155;
        public const int _Right_2156 = 2156;
        public const int _Right_2157 = 2157;
        public const int _Right_2158 = 2158;
        public const int _Right_2159 = 2159;
        public const int _Right_2160 = 2160;
        public const int _Right_2161 = 2161;
        /// <summary>
        /// The five-code groups seen earlier appear again: 2205 to 2209 and 2215 to 2219 here, and
        /// 2305 to 2309 and 2315 to 2319 below.
        /// </summary>
        public const int _Right_2205 = 2205;
        public const int _Right_2206 = 2206;
        public const int _Right_2207 = 2207;
        public const int _Right_2208 = 2208;
        public const int _Right_2209 = 2209;
        public const int _Right_2215 = 2215;
        public const int _Right_2216 = 2216;
        public const int _Right_2217 = 2217;
        public const int _Right_2218 = 2218;
        public const int _Right_2219 = 2219;
        public const int _Right_2222 = 2222;
        public const int _Right_2250 = 2250;
        public const int _Right_2252 = 2252;
        public const int _Right_2253 = 2253;
        public const int _Right_2254 = 2254;
        public const int _Right_2255 = 2255;
        public const int _Right_2256 = 2256;
        public const int _Right_2257 = 2257;
        public const int _Right_2258 = 2258;
        public const int _Right_2305 = 2305;
        public const int _Right_2306 = 2306;
        public const int _Right_2307 = 2307;
        public const int _Right_2308 = 2308;
        public const int _Right_2309 = 2309;
        public const int _Right_2315 = 2315;
        public const int _Right_2316 = 2316;
        public const int _Right_2317 = 2317;
        public const int _Right_2318 = 2318;
        public const int _Right_2319 = 2319;
        public const int _Right_2324 = 2324;
        /// <summary>
        /// After 2324, nothing is defined until 2500.
        /// </summary>
        public const int _Right_2500 = 2500;
        public const int _Right_2501 = 2501;
        public const int _Right_2502 = 2502;
        public const int _Right_2506 = 2506;
        public const int _Right_2507 = 2507;
        public const int _Right_2511 = 2511;
        public const int _Right_2512 = 2512;
        public const int _Right_2521 = 2521;
        public const int _Right_2522 = 2522;
        public const int _Right_2526 = 2526;
        public const int _Right_2527 = 2527;
        public const int _Right_2531 = 2531;
        public const int _Right_2532 = 2532;
        public const int _Right_2533 = 2533;
        public const int _Right_2534 = 2534;
        public const int _Right_2535 = 2535;
        public const int _Right_2536 = 2536;
        public const int _Right_2537 = 2537;
        public const int _Right_2538 = 2538;
        public const int _Right_2539 = 2539;
        public const int _Right_2540 = 2540;
        public const int _Right_2541 = 2541;
        public const int _Right_2542 = 2542;
        public const int _Right_2543 = 2543;
        public const int _Right_2544 = 2544;
        public const int _Right_2545 = 2545;
        public const int _Right_2546 = 2546;
        public const int _Right_2547 = 2547;
        public const int _Right_2548 = 2548;
        public const int _Right_2549 = 2549;
        public const int _Right_2550 = 2550;
        public const int _Right_2551 = 2551;
        /// <summary>
        /// Ten consecutive codes, 2590 to 2599, follow a gap from 2552 to 2589.
        /// </summary>
        public const int _Right_2590 = 2590;
        public const int _Right_2591 = 2591;
        public const int _Right_2592 = 2592;
        public const int _Right_2593 = 2593;
        public const int _Right_2594 = 2594;
        public const int _Right_2595 = 2595;
        public const int _Right_2596 = 2596;
        public const int _Right_2597 = 2597;
        public const int _Right_2598 = 2598;
        public const int _Right_2599 = 2599;
        public const int _Right_2601 = 2601;
        public const int _Right_2614 = 2614;
        public const int _Right_2615 = 2615;
        public const int _Right_2625 = 2625;
        public const int _Right_2626 = 2626;
        /// <summary>
        /// Codes have six digits from here on. The largest, 371963, is far below the int maximum of
        /// 2,147,483,647, so every value fits the declared type. A 16-bit short could not hold
        /// these last entries, since they exceed 32,767.
        /// </summary>
        public const int _Right_200100 = 200100;
        public const int _Right_200101 = 200101;
        public const int _Right_200102 = 200102;
        public const int _Right_200103 = 200103;
        public const int _Right_200200 = 200200;
        public const int _Right_200201 = 200201;
        public const int _Right_200202 = 200202;
        public const int _Right_200203 = 200203;
        public const int _Right_200301 = 200301;
        public const int _Right_200303 = 200303;
        public const int _Right_200307 = 200307;
        /// <summary>
        /// The final block of five consecutive codes, 371959 to 371963, holds the highest values in
        /// the class.
        /// </summary>
        public const int _Right_371959 = 371959;
        public const int _Right_371960 = 371960;
        public const int _Right_371961 = 371961;
        public const int _Right_371962 = 371962;
        /// <summary>
        /// Entries across the region run in strictly ascending order with no value repeated inside
        /// it. A new code's position therefore follows from its number, and a duplicate inside the
        /// region would stand out next to its neighbour.
        /// </summary>
        public const int _Right_371963 = 371963;
        #endregion

        /// <summary>
        /// This uses the literal 528 rather than a reference to _Right_528, so the two stay equal
        /// only while both literals are kept equal by hand. If either changes alone, checks written
        /// against one name stop matching values written with the other.
        /// </summary>
        public const int DeleteFile = 528;

        /// <summary>
        /// The literal 840 repeats _Right_840 in the same way as DeleteFile, and nothing in the
        /// code ties the two together. Since comparison is by integer value, a check for
        /// DeleteVersion matches right 840 whichever of the two names produced it.
        /// </summary>
        public const int DeleteVersion = 840;
    }
}
