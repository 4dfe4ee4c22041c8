/*
 * Defines integer result codes for data layer operations. Zero means success and every other
 * constant is negative. A few codes near the start have descriptive names. The rest are named
 * _Error_N with value -N and fall into numbered blocks, with jumps in the sequence between some of
 * them. The class holds no logic and only supplies compile-time values.
 */
namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Because these are const, each value is copied into the code that uses it when that code is
    /// compiled, so a changed number takes effect only where callers are rebuilt. No two constants
    /// share a value, which keeps every code mapped to exactly one name. The compiler would accept
    /// a duplicate, so a new entry needs a number not already used below.
    /// </summary>
    static class OperationErrorCodes
    {
        /// <summary>
        /// This is the only non-negative code, so a result splits into success and failure by sign
        /// alone. For example, 0 is success, and -16 is below zero and therefore a failure.
        /// </summary>
        public const int Success = 0;

        /// <summary>
        /// The named codes -1 through -6 open an unbroken run that continues to -93, with
        /// RecordNotFound taking the -16 slot.
        /// </summary>
        public const int DatabaseConnectionFailed = -1;
        public const int UserIsNotRegistered = -2;
        public const int UserIsNotActive = -3;
        public const int UserCannotUseSystem = -4;
        public const int UserCannotReplaceAnother = -5;

        /// <summary>
        /// At -6, this closes the leading block of named codes before the generic _Error_N series
        /// starts at -7.
        /// </summary>
        public const int InvalidSessionID = -6;

        /// <summary>
        /// From here, each generic name repeats the magnitude of its value without the sign, so
        /// _Error_7 is -7 and _Error_3310 is -3310. A new constant should keep that pairing so its
        /// name alone tells its number.
        /// </summary>
        public const int _Error_7 = -7;
        public const int _Error_8 = -8;
        public const int _Error_9 = -9;
        public const int _Error_10 = -10;
        public const int _Error_11 = -11;
        public const int _Error_12 = -12;
        public const int _Error_13 = -13;
        public const int _Error_14 = -14;
        public const int _Error_15 = -15;

        /// <summary>
        /// It sits between _Error_15 and _Error_17, which is why there is no _Error_16. Any rename
        /// to that form would have to keep the value -16.
        /// </summary>
        public const int RecordNotFound = -16;

        /// <summary>
        /// Runs without a break from -17 to -93.
        /// </summary>
        public const int _Error_17 = -17;
        public const int _Error_18 = -18;
        public const int _Error_19 = -19;
        public const int _Error_20 = -20;
        public const int _Error_21 = -21;
        public const int _Error_22 = -22;
        public const int _Error_23 = -23;
        public const int _Error_24 = -24;
        public const int _Error_25 = -25;
        public const int _Error_26 = -26;
        public const int _Error_27 = -27;
        public const int _Error_28 = -28;
        public const int _Error_29 = -29;
        public const int _Error_30 = -30;
        public const int _Error_31 = -31;
        public const int _Error_32 = -32;
        public const int _Error_33 = -33;
        public const int _Error_34 = -34;
        public const int _Error_35 = -35;
        public const int _Error_36 = -36;
        public const int _Error_37 = -37;
        public const int _Error_38 = -38;
        public const int _Error_39 = -39;
        public const int _Error_40 = -40;
        public const int _Error_41 = -41;
        public const int _Error_42 = -42;
        public const int _Error_43 = -43;
        public const int _Error_44 = -44;
        public const int _Error_45 = -45;
        public const int _Error_46 = -46;
        public const int _Error_47 = -47;
        public const int _Error_48 = -48;
        public const int _Error_49 = -49;
        public const int _Error_50 = -50;
        public const int _Error_51 = -51;
        public const int _Error_52 = -52;
        public const int _Error_53 = -53;
        public const int _Error_54 = -54;
        public const int _Error_55 = -55;
        public const int _Error_56 = -56;
        public const int _Error_57 = -57;
        public const int _Error_58 = -58;
        public const int _Error_59 = -59;
        public const int _Error_60 = -60;
        public const int _Error_61 = -61;
        public const int _Error_62 = -62;
        public const int _Error_63 = -63;
        public const int _Error_64 = -64;
        public const int _Error_65 = -65;
        public const int _Error_66 = -66;
        public const int _Error_67 = -67;
        public const int _Error_68 = -68;
        public const int _Error_69 = -69;
        public const int _Error_70 = -70;
        public const int _Error_71 = -71;
        public const int _Error_72 = -72;
        public const int _Error_73 = -73;
        public const int _Error_74 = -74;
        public const int _Error_75 = -75;
        public const int _Error_76 = -76;
        public const int _Error_77 = -77;
        public const int _Error_78 = -78;
        public const int _Error_79 = -79;
        public const int _Error_80 = -80;
        public const int _Error_81 = -81;
        public const int _Error_82 = -82;
        public const int _Error_83 = -83;
        public const int _Error_84 = -84;
        public const int _Error_85 = -85;
        public const int _Error_86 = -86;
        public const int _Error_87 = -87;
        public const int _Error_88 = -88;
        public const int _Error_89 = -89;
        public const int _Error_90 = -90;
        public const int _Error_91 = -91;
        public const int _Error_92 = -92;
        public const int _Error_93 = -93;
        /// <summary>
        /// The sequence steps from -93 to -96, so a returned -94 or -95 matches none of these names
        /// and would reach the default branch of a switch over them.
        /// </summary>
        public const int _Error_96 = -96;
        public const int _Error_97 = -97;
        public const int _Error_98 = -98;
        public const int _Error_99 = -99;
        public const int _Error_100 = -100;
        public const int _Error_101 = -101;
        public const int _Error_102 = -102;
        public const int _Error_103 = -103;
        public const int _Error_104 = -104;
        public const int _Error_105 = -105;
        public const int _Error_106 = -106;
        public const int _Error_107 = -107;
        /// <summary>
        /// The sequence steps from -107 to -111 and then runs on to -116.
        /// </summary>
        public const int _Error_111 = -111;
        public const int _Error_112 = -112;
        public const int _Error_113 = -113;
        public const int _Error_114 = -114;
        public const int _Error_115 = -115;
        public const int _Error_116 = -116;
        /// <summary>
        /// The sequence steps from -116 to -118 and then runs on to -121.
        /// </summary>
        public const int _Error_118 = -118;
        public const int _Error_119 = -119;
        public const int _Error_120 = -120;
        public const int _Error_121 = -121;
        /// <summary>
        /// The sequence steps from -121 to -129 and runs unbroken to -149, the last code before the
        /// -200 block.
        /// </summary>
        public const int _Error_129 = -129;
        public const int _Error_130 = -130;
        public const int _Error_131 = -131;
        public const int _Error_132 = -132;
        public const int _Error_133 = -133;
        public const int _Error_134 = -134;
        public const int _Error_135 = -135;
        public const int _Error_136 = -136;
        public const int _Error_137 = -137;
        public const int _Error_138 = -138;
        public const int _Error_139 = -139;
        public const int _Error_140 = -140;
        public const int _Error_141 = -141;
        public const int _Error_142 = -142;
        public const int _Error_143 = -143;
        public const int _Error_144 = -144;
        public const int _Error_145 = -145;
        public const int _Error_146 = -146;
        public const int _Error_147 = -147;
        public const int _Error_148 = -148;
        public const int _Error_149 = -149;

        /// <summary>
        /// A new block opens at -200 and runs without a break to -216.
        /// </summary>
        public const int _Error_200 = -200;
        public const int _Error_201 = -201;
        public const int _Error_202 = -202;
        public const int _Error_203 = -203;
        public const int _Error_204 = -204;
        public const int _Error_205 = -205;
        public const int _Error_206 = -206;
        public const int _Error_207 = -207;
        public const int _Error_208 = -208;
        public const int _Error_209 = -209;
        public const int _Error_210 = -210;
        public const int _Error_211 = -211;
        public const int _Error_212 = -212;
        public const int _Error_213 = -213;
        public const int _Error_214 = -214;
        public const int _Error_215 = -215;
        public const int _Error_216 = -216;

        /// <summary>
        /// A single code sitting between -216 and the run that starts at -220; -217 and -218 have
        /// no constant.
        /// </summary>
        public const int _Error_219 = -219;

        /// <summary>
        /// Continues from -220 without a break to -278.
        /// </summary>
        public const int _Error_220 = -220;
        public const int _Error_221 = -221;
        public const int _Error_222 = -222;
        public const int _Error_223 = -223;
        public const int _Error_224 = -224;
        public const int _Error_225 = -225;
        public const int _Error_226 = -226;
        public const int _Error_227 = -227;
        public const int _Error_228 = -228;
        public const int _Error_229 = -229;
        public const int _Error_230 = -230;
        public const int _Error_231 = -231;
        public const int _Error_232 = -232;
        public const int _Error_233 = -233;
        public const int _Error_234 = -234;
        public const int _Error_235 = -235;
        public const int _Error_236 = -236;
        public const int _Error_237 = -237;
        public const int _Error_238 = -238;
        public const int _Error_239 = -239;
        public const int _Error_240 = -240;
        public const int _Error_241 = -241;
        public const int _Error_242 = -242;
        public const int _Error_243 = -243;
        public const int _Error_244 = -244;
        public const int _Error_245 = -245;
        public const int _Error_246 = -246;
        public const int _Error_247 = -247;
        public const int _Error_248 = -248;
        public const int _Error_249 = -249;
        public const int _Error_250 = -250;
        public const int _Error_251 = -251;
        public const int _Error_252 = -252;
        public const int _Error_253 = -253;
        public const int _Error_254 = -254;
        public const int _Error_255 = -255;
        public const int _Error_256 = -256;
        public const int _Error_257 = -257;
        public const int _Error_258 = -258;
        public const int _Error_259 = -259;
        public const int _Error_260 = -260;
        public const int _Error_261 = -261;
        public const int _Error_262 = -262;
        public const int _Error_263 = -263;
        public const int _Error_264 = -264;
        public const int _Error_265 = -265;
        public const int _Error_266 = -266;
        public const int _Error_267 = -267;
        public const int _Error_268 = -268;
        public const int _Error_269 = -269;
        public const int _Error_270 = -270;
        public const int _Error_271 = -271;
        public const int _Error_272 = -272;
        public const int _Error_273 = -273;
        public const int _Error_274 = -274;
        public const int _Error_275 = -275;
        public const int _Error_276 = -276;
        public const int _Error_277 = -277;
        public const int _Error_278 = -278;

        /// <summary>
        /// Resumes at -280 after -278 and ends at -284.
        /// </summary>
        public const int _Error_280 = -280;
        public const int _Error_281 = -281;
        public const int _Error_282 = -282;
        public const int _Error_283 = -283;
        public const int _Error_284 = -284;

        /// <summary>
        /// The only code between -284 and -500.
        /// </summary>
        public const int _Error_300 = -300;

        /// <summary>
        /// A block of eleven codes, -500 through -510.
        /// </summary>
        public const int _Error_500 = -500;
        public const int _Error_501 = -501;
        public const int _Error_502 = -502;
        public const int _Error_503 = -503;
        public const int _Error_504 = -504;
        public const int _Error_505 = -505;
        public const int _Error_506 = -506;
        public const int _Error_507 = -507;
        public const int _Error_508 = -508;
        public const int _Error_509 = -509;
        public const int _Error_510 = -510;

        /// <summary>
        /// These two lead straight into the block below, so -548 to -568 forms one unbroken run of
        /// 21 codes.
        /// </summary>
        public const int _Error_548 = -548;
        public const int _Error_549 = -549;

        public const int _Error_550 = -550;
        public const int _Error_551 = -551;
        public const int _Error_552 = -552;
        public const int _Error_553 = -553;
        public const int _Error_554 = -554;
        public const int _Error_555 = -555;
        public const int _Error_556 = -556;
        public const int _Error_557 = -557;
        public const int _Error_558 = -558;
        public const int _Error_559 = -559;
        public const int _Error_560 = -560;
        public const int _Error_561 = -561;
        public const int _Error_562 = -562;
        public const int _Error_563 = -563;
        public const int _Error_564 = -564;
        public const int _Error_565 = -565;
        public const int _Error_566 = -566;
        public const int _Error_567 = -567;
        public const int _Error_568 = -568;

        /// <summary>
        /// Together with -581 below, this follows the run that ends at -568; the two sit apart from
        /// it, separated by blank lines.
        /// </summary>
        public const int _Error_580 = -580;

        public const int _Error_581 = -581;


        /// <summary>
        /// A single code between -581 and -603.
        /// </summary>
        public const int _Error_599 = -599;

        /// <summary>
        /// Three codes, -603 through -605.
        /// </summary>
        public const int _Error_603 = -603;
        public const int _Error_604 = -604;
        public const int _Error_605 = -605;

        /// <summary>
        /// An unbroken block of 35 codes, -650 through -684.
        /// </summary>
        public const int _Error_650 = -650;
        public const int _Error_651 = -651;
        public const int _Error_652 = -652;
        public const int _Error_653 = -653;
        public const int _Error_654 = -654;
        public const int _Error_655 = -655;
        public const int _Error_656 = -656;
        public const int _Error_657 = -657;
        public const int _Error_658 = -658;
        public const int _Error_659 = -659;
        public const int _Error_660 = -660;
        public const int _Error_661 = -661;
        public const int _Error_662 = -662;
        public const int _Error_663 = -663;
        public const int _Error_664 = -664;
        public const int _Error_665 = -665;
        public const int _Error_666 = -666;
        public const int _Error_667 = -667;
        public const int _Error_668 = -668;
        public const int _Error_669 = -669;
        public const int _Error_670 = -670;
        public const int _Error_671 = -671;
        public const int _Error_672 = -672;
        public const int _Error_673 = -673;
        public const int _Error_674 = -674;
        public const int _Error_675 = -675;
        public const int _Error_676 = -676;
        public const int _Error_677 = -677;
        public const int _Error_678 = -678;
        public const int _Error_679 = -679;
        public const int _Error_680 = -680;
        public const int _Error_681 = -681;
        public const int _Error_682 = -682;
        public const int _Error_683 = -683;
        public const int _Error_684 = -684;

        /// <summary>
        /// This stands alone; the next constant is -703.
        /// </summary>
        public const int _Error_700 = -700;

        /// <summary>
        /// This joins the run below, so -703 through -738 is continuous.
        /// </summary>
        public const int _Error_703 = -703;

        public const int _Error_704 = -704;
        public const int _Error_705 = -705;
        public const int _Error_706 = -706;
        public const int _Error_707 = -707;
        public const int _Error_708 = -708;
        public const int _Error_709 = -709;
        public const int _Error_710 = -710;
        public const int _Error_711 = -711;
        public const int _Error_712 = -712;
        public const int _Error_713 = -713;
        public const int _Error_714 = -714;
        public const int _Error_715 = -715;
        public const int _Error_716 = -716;
        public const int _Error_717 = -717;
        public const int _Error_718 = -718;
        public const int _Error_719 = -719;
        public const int _Error_720 = -720;
        public const int _Error_721 = -721;
        public const int _Error_722 = -722;
        public const int _Error_723 = -723;
        public const int _Error_724 = -724;
        public const int _Error_725 = -725;
        public const int _Error_726 = -726;
        public const int _Error_727 = -727;
        public const int _Error_728 = -728;
        public const int _Error_729 = -729;
        public const int _Error_730 = -730;
        public const int _Error_731 = -731;
        public const int _Error_732 = -732;
        public const int _Error_733 = -733;
        public const int _Error_734 = -734;
        public const int _Error_735 = -735;
        public const int _Error_736 = -736;
        public const int _Error_737 = -737;
        public const int _Error_738 = -738;

        /// <summary>
        /// Resumes at -740 after -738 and runs without a break to -789.
        /// </summary>
        public const int _Error_740 = -740;
        public const int _Error_741 = -741;
        public const int _Error_742 = -742;
        public const int _Error_743 = -743;
        public const int _Error_744 = -744;
        public const int _Error_745 = -745;
        public const int _Error_746 = -746;
        public const int _Error_747 = -747;
        public const int _Error_748 = -748;
        public const int _Error_749 = -749;
        public const int _Error_750 = -750;
        public const int _Error_751 = -751;
        public const int _Error_752 = -752;
        public const int _Error_753 = -753;
        public const int _Error_754 = -754;
        public const int _Error_755 = -755;
        public const int _Error_756 = -756;
        public const int _Error_757 = -757;
        public const int _Error_758 = -758;
        public const int _Error_759 = -759;
        public const int _Error_760 = -760;
        public const int _Error_761 = -761;
        public const int _Error_762 = -762;
        public const int _Error_763 = -763;
        public const int _Error_764 = -764;
        public const int _Error_765 = -765;
        public const int _Error_766 = -766;
        public const int _Error_767 = -767;
        public const int _Error_768 = -768;
        public const int _Error_769 = -769;
        public const int _Error_770 = -770;
        public const int _Error_771 = -771;
        public const int _Error_772 = -772;
        public const int _Error_773 = -773;
        public const int _Error_774 = -774;
        public const int _Error_775 = -775;
        public const int _Error_776 = -776;
        public const int _Error_777 = -777;
        public const int _Error_778 = -778;
        public const int _Error_779 = -779;
        public const int _Error_780 = -780;
        public const int _Error_781 = -781;
        public const int _Error_782 = -782;
        public const int _Error_783 = -783;
        public const int _Error_784 = -784;
        public const int _Error_785 = -785;
        public const int _Error_786 = -786;
        public const int _Error_787 = -787;
        public const int _Error_788 = -788;
        public const int _Error_789 = -789;

        /// <summary>
        /// Resumes at -791 and ends at -798, the last code above -1000.
        /// </summary>
        public const int _Error_791 = -791;
        public const int _Error_792 = -792;
        public const int _Error_793 = -793;
        public const int _Error_794 = -794;
        public const int _Error_795 = -795;
        public const int _Error_796 = -796;
        public const int _Error_797 = -797;
        public const int _Error_798 = -798;

        /// <summary>
        /// Fifteen codes, -1000 through -1014.
        /// </summary>
        public const int _Error_1000 = -1000;
        public const int _Error_1001 = -1001;
        public const int _Error_1002 = -1002;
        public const int _Error_1003 = -1003;
        public const int _Error_1004 = -1004;
        public const int _Error_1005 = -1005;
        public const int _Error_1006 = -1006;
        public const int _Error_1007 = -1007;
        public const int _Error_1008 = -1008;
        public const int _Error_1009 = -1009;
        public const int _Error_1010 = -1010;
        public const int _Error_1011 = -1011;
        public const int _Error_1012 = -1012;
        public const int _Error_1013 = -1013;
        public const int _Error_1014 = -1014;

        #region _3000...3310

        /// <summary>
        /// These are the first codes in the four-digit region. The run goes unbroken from -3001 to
        /// -3042, and the region ends at -3310.
        /// </summary>
        public const int _Error_3001 = -3001;
        public const int _Error_3002 = -3002;
        public const int _Error_3003 = -3003;
        public const int _Error_3004 = -3004;
        public const int _Error_3005 = -3005;
        public const int _Error_3006 = -3006;
        public const int _Error_3007 = -3007;
        public const int _Error_3008 = -3008;
        public const int _Error_3009 = -3009;
        public const int _Error_3010 = -3010;
        public const int _Error_3011 = -3011;
        public const int _Error_3012 = -3012;
        public const int _Error_3013 = -3013;
        public const int _Error_3014 = -3014;
        public const int _Error_3015 = -3015;
        public const int _Error_3016 = -3016;
        public const int _Error_3017 = -3017;
        public const int _Error_3018 = -3018;
        public const int _Error_3019 = -3019;
        public const int _Error_3020 = -3020;
        public const int _Error_3021 = -3021;
        public const int _Error_3022 = -3022;
        public const int _Error_3023 = -3023;
        public const int _Error_3024 = -3024;
        public const int _Error_3025 = -3025;
        public const int _Error_3026 = -3026;
        public const int _Error_3027 = -3027;
        public const int _Error_3028 = -3028;
        public const int _Error_3029 = -3029;
        public const int _Error_3030 = -3030;
        public const int _Error_3031 = -3031;
        public const int _Error_3032 = -3032;
        public const int _Error_3033 = -3033;
        public const int _Error_3034 = -3034;
        public const int _Error_3035 = -3035;
        public const int _Error_3036 = -3036;
        public const int _Error_3037 = -3037;
        public const int _Error_3038 = -3038;
        public const int _Error_3039 = -3039;
        public const int _Error_3040 = -3040;
        public const int _Error_3041 = -3041;
        public const int _Error_3042 = -3042;


        /// <summary>
        /// A block from -3100 to -3131.
        /// </summary>
        public const int _Error_3100 = -3100;
        public const int _Error_3101 = -3101;
        public const int _Error_3102 = -3102;
        public const int _Error_3103 = -3103;
        public const int _Error_3104 = -3104;
        public const int _Error_3105 = -3105;
        public const int _Error_3106 = -3106;
        public const int _Error_3107 = -3107;
        public const int _Error_3108 = -3108;
        public const int _Error_3109 = -3109;
        public const int _Error_3110 = -3110;
        public const int _Error_3111 = -3111;
        public const int _Error_3112 = -3112;
        public const int _Error_3113 = -3113;
        public const int _Error_3114 = -3114;
        public const int _Error_3115 = -3115;
        public const int _Error_3116 = -3116;
        public const int _Error_3117 = -3117;
        public const int _Error_3118 = -3118;
        public const int _Error_3119 = -3119;
        public const int _Error_3120 = -3120;
        public const int _Error_3121 = -3121;
        public const int _Error_3122 = -3122;
        public const int _Error_3123 = -3123;
        public const int _Error_3124 = -3124;
        public const int _Error_3125 = -3125;
        public const int _Error_3126 = -3126;
        public const int _Error_3127 = -3127;
        public const int _Error_3128 = -3128;
        public const int _Error_3129 = -3129;
        public const int _Error_3130 = -3130;
        public const int _Error_3131 = -3131;

        /// <summary>
        /// A block from -3150 to -3161.
        /// </summary>
        public const int _Error_3150 = -3150;
        public const int _Error_3151 = -3151;
        public const int _Error_3152 = -3152;
        public const int _Error_3153 = -3153;
        public const int _Error_3154 = -3154;
        public const int _Error_3155 = -3155;
        public const int _Error_3156 = -3156;
        public const int _Error_3157 = -3157;
        public const int _Error_3158 = -3158;
        public const int _Error_3159 = -3159;
        public const int _Error_3160 = -3160;
        public const int _Error_3161 = -3161;

        /// <summary>
        /// A block from -3201 to -3212.
        /// </summary>
        public const int _Error_3201 = -3201;
        public const int _Error_3202 = -3202;
        public const int _Error_3203 = -3203;
        public const int _Error_3204 = -3204;
        public const int _Error_3205 = -3205;
        public const int _Error_3206 = -3206;
        public const int _Error_3207 = -3207;
        public const int _Error_3208 = -3208;
        public const int _Error_3209 = -3209;
        public const int _Error_3210 = -3210;
        public const int _Error_3211 = -3211;
        public const int _Error_3212 = -3212;

        /// <summary>
        /// Runs from -3300 through -3305, followed by the single codes -3307 and -3310.
        /// </summary>
        public const int _Error_3300 = -3300;
        public const int _Error_3301 = -3301;
        public const int _Error_3302 = -3302;
        public const int _Error_3303 = -3303;
        public const int _Error_3304 = -3304;
        public const int _Error_3305 = -3305;

        /// <summary>
        /// The sequence steps from -3305 to -3307.
        /// </summary>
        public const int _Error_3307 = -3307;

        /// <summary>
        /// The lowest value in the class, so any code below -3310 has no name here.
        /// </summary>
        public const int _Error_3310 = -3310;

        #endregion
    }  
}
